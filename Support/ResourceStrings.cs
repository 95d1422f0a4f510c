// Stand-in for the program's string table (App.Catalog's accessors), whose text these sources do not hold.
// Each id gives the token "f" + id in 31 hexadecimal digits: one id, one token, never decoded.
namespace App.Catalog
{
    internal static class ResourceStrings
    {
        public static string Get(int id)
        {
            return "f" + id.ToString("x31");
        }

        public static string GetString(int id)
        {
            return Get(id);
        }

        public static string dgw(int id)
        {
            return Get(id);
        }
    }
}
