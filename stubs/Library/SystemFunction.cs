// Stand-in for the maker's common library (Tiger.Common), which is not available here:
// only the two string helpers that DownLoadPhoto calls.
namespace Tiger.Common
{
    public static class SystemFunction
    {
        /// <summary>The first length characters of value, or all of it when it is shorter.</summary>
        public static string Left(string value, int length)
        {
            return value.Length <= length ? value : value.Substring(0, length);
        }

        /// <summary>The last length characters of value, or all of it when it is shorter.</summary>
        public static string Right(string value, int length)
        {
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }
    }
}
