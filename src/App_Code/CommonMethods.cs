using System;

namespace LORVETRO
{
    public static class CommonMethods
    {
        // The value of the first "Name=Value" pair named strKeyName; string.Empty when there is none.
        public static string FindValue(string[] strParams, string strKeyName)
        {
            foreach (string strParam in strParams)
            {
                int iEquals = strParam.IndexOf('=');
                if (iEquals >= 0 && strParam.Substring(0, iEquals) == strKeyName)
                    return strParam.Substring(iEquals + 1);
            }
            return string.Empty;
        }
    }
}
