/*
 * Makes a multipart upload land in a file with a caller-chosen name under rootPath. It overrides
 * the header-based naming, so every file part is written to that same name.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace App.Catalog
{
    class FixedNameMultipartProvider : MultipartFileStreamProvider
    {
        private string fileName;
        public FixedNameMultipartProvider(string rootPath, string fileName)
            : base(rootPath)
        {
            this.fileName = fileName;
        }
        public FixedNameMultipartProvider(string rootPath, string fileName, int bufferSize)
            : base(rootPath, bufferSize)
        {
            this.fileName = fileName;
        }

        public override string GetLocalFileName(HttpContentHeaders headers)
        {
            return fileName;
        }


    }
}
