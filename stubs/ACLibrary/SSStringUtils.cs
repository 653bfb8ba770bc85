// Stand-in for the maker's shared library SELROTEC.ACLibrary, which is not part of this project:
// only the member that Fx2RendoCom calls.
namespace SELROTEC.ACLibrary.Text
{
    public static class SSStringUtils
    {
        /// <summary>
        /// Returns the string with every occurrence of the char removed.
        /// </summary>
        public static string DeleteChar(string value, char deleted)
        {
            return value.Replace(deleted.ToString(), "");
        }
    }
}
