/*
 * Stores a value in the current request's session, replacing any value under that key.
 */
using System.Web;

namespace LORVETRO
{
    public static class SessionManager
    {
        public static void AddSession(string strKey, object objValue)
        {
            HttpContext.Current.Session[strKey] = objValue;
        }
    }
}
