using System;
using System.Web.Hosting;
using System.Xml;

namespace LORVETRO.TradingBL
{
    // A back-office user. The flag and text arguments whose use no caller shows are accepted and unused.
    public class User
    {
        public string UserCode { get; private set; }
        public string GroupCode { get; private set; }
        public UserInfo UserInfo { get; private set; }

        // Looks the user up in the user store, ~/App_Data/Users.xml; throws when there is no such user.
        public User(string strUserID, string strGroupId, bool bFlag1, bool bFlag2, string strText1, string strText2)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(HostingEnvironment.MapPath("~/App_Data/Users.xml"));
            foreach (XmlElement node in doc.DocumentElement.GetElementsByTagName("User"))
            {
                if (node["UserID"].InnerText == strUserID && node["GroupId"].InnerText == strGroupId)
                {
                    UserCode = node["UserCode"].InnerText;
                    GroupCode = node["GroupCode"].InnerText;
                    UserInfo = new UserInfo { OMIP = node["OMIP"].InnerText };
                    return;
                }
            }
            throw new ApplicationException("No user " + strUserID + " in group " + strGroupId);
        }

        // Holds the user and group codes it is given, with no look-up.
        public User(string strUserID, string strGroupId, string strUserCode, string strGroupCode, string strText1, string strText2, bool bFlag)
        {
            UserCode = strUserCode;
            GroupCode = strGroupCode;
        }
    }
}
