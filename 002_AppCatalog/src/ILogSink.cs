/*
 * Declares a sink that accepts text messages through a single write method.
 */
namespace App.Catalog
{    
    internal interface ILogSink
    {
        void Write(string message);
    }    
}
