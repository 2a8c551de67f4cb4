/*
 * Routes an incoming request to a payment-gateway or depository page, or back to the trading menu.
 * Page_Load first handles a Sky Lite shortcut. It then tries to AES-decrypt the whole query string
 * and split it into name=value pairs, and GetQueryStringValues reads each parameter from those
 * pairs, or from the plain query string when decryption failed. The API, SSO, Product and
 * IsMobileDevice values decide which user details are used, which target page is picked from the
 * page number, and whether the rebuilt parameter string is encrypted again. Any exception is
 * logged and the request gets no further routing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using LORVETRO;
using LORVETRO.TradingBL;
using LORVETRO.PaymentGateway;

public partial class PaymentGateway_SendData : BasePage
{
    /// <summary>
    /// Runs the whole routing on each load. Every branch ends in a Response.Redirect with
    /// endResponse false, so code after a redirect still runs unless it returns.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // To maintain Gateway type
            if (Request.QueryString["Interface"] != null)
            {
                // An empty Interface value is stored as it is; only a non-empty one is uppercased
                // before being kept in session.
                string sInterface = Request.QueryString["Interface"];
                if (!string.IsNullOrEmpty(sInterface))
                    sInterface = sInterface.ToUpper();
                Session["Interface"] = sInterface;
            }

            #region if Open from Sky Lite Use below redirection
            // A missing Product is treated as empty, so a FromSL=1 request without Product takes
            // this shortcut. The comparison is case-insensitive through ToUpper.
            if (!string.IsNullOrEmpty(Request.QueryString["FromSL"]) && Request.QueryString["FromSL"] == "1" && (Request.QueryString["Product"] ?? string.Empty).ToUpper() != "NET.NET HT MOBILE")
            {
                string MenuId = Request.QueryString["MenuId"];
                string sTradingMenu = "4";

                // MenuIds 1013 to 1015 go to trading menu 5, and every other MenuId, including
                // null, goes to menu 4 with submenu 33. For example, MenuId 1014 gives MenuId=5
                // and SubMenuId=MenuUC1_DivLvl2_34.
                if (MenuId == "1013" || MenuId == "1014" || MenuId == "1015")
                {
                    sTradingMenu = "5";
                }

                if (MenuId == "1013")
                {
                    MenuId = "33";
                }
                else if (MenuId == "1014")
                {
                    MenuId = "34";
                }
                else if (MenuId == "1015")
                {
                    MenuId = "36";
                }
                else
                {
                    MenuId = "33";
                }

                // The return is needed because the redirect does not end the response, and without
                // it the decryption and the second redirect below would still run.
                Response.Redirect("~/NetNetAllied.aspx?MenuId=" + HttpUtility.HtmlEncode(sTradingMenu) + "&SubMenuId=" + HttpUtility.HtmlEncode("MenuUC1_DivLvl2_" + MenuId) + "&FromSL=" + HttpUtility.HtmlEncode("1"), false);
                return;
            }
            #endregion

            string _pageNo = string.Empty;
            string _userID = string.Empty;
            string _userCode = string.Empty;
            string _key = string.Empty;
            string _groupId = string.Empty;
            string _dealerCode = string.Empty;
            string _groupCode = string.Empty;
            string _product = string.Empty;
            string _managerId = string.Empty;
            string sPage = "";

            string[] strArrVal = null;
            string strEncrypted = string.Empty;
            string sDelimiter = "&";
            string strAPI = string.Empty;
            string strSSO = string.Empty;
            string sReportType = string.Empty;
            string sSessionId = string.Empty;
            string sIsMobileDevice = string.Empty;

            try
            {
                // The entire raw query string is the ciphertext. Decrypt16 is tried only when
                // Decrypt throws. If both throw, strEncrypted stays empty and strArrVal stays
                // null, so every value below is read from the plain query string.
                strEncrypted = AES.Decrypt(Convert.ToString(Request.QueryString));
            }
            catch
            {
                try
                {
                    strEncrypted = AES.Decrypt16(Convert.ToString(Request.QueryString));
                }
                catch
                {
                    strEncrypted = string.Empty;
                }
            }

            if (strEncrypted != string.Empty)
            {
                // The decrypted text is split on pipes when it holds at least one pipe, and on
                // ampersands otherwise; it is never split on both.
                if (strEncrypted.IndexOf("|") == -1)
                {
                    strArrVal = strEncrypted.Split(sDelimiter.ToCharArray());
                }
                else
                {
                    strArrVal = strEncrypted.Split("|".ToCharArray());
                }
            }

            // Each lookup returns null or empty when the key is absent, which the checks below
            // rely on.
            strAPI = GetQueryStringValues(strArrVal, "API");
            strSSO = GetQueryStringValues(strArrVal, "SSO");
            _pageNo = GetQueryStringValues(strArrVal, "PageNo");
            _userID = GetQueryStringValues(strArrVal, "UserID");
            _groupId = GetQueryStringValues(strArrVal, "GroupId");
            _userCode = GetQueryStringValues(strArrVal, "UserCode");
            _key = GetQueryStringValues(strArrVal, "Key");
            _dealerCode = GetQueryStringValues(strArrVal, "DealerCode");
            _groupCode = GetQueryStringValues(strArrVal, "GroupCode");
            _managerId = GetQueryStringValues(strArrVal, "ManagerId");
            sReportType = GetQueryStringValues(strArrVal, "ReportType");

            _product = GetQueryStringValues(strArrVal, "Product");
            sSessionId = GetQueryStringValues(strArrVal, "SessionId");
            sIsMobileDevice = GetQueryStringValues(strArrVal, "IsMobileDevice");

            // API=Y alone is enough, even from an unencrypted query string, while SSO=Y is
            // honoured only when decryption succeeded.
            if ((!string.IsNullOrEmpty(strAPI) && strAPI == "Y") || (strEncrypted != string.Empty && !string.IsNullOrEmpty(strSSO) && strSSO == "Y"))
            {
                if (!string.IsNullOrEmpty(strAPI) && strAPI == "Y")
                {
                    // On the API path the user fields keep the values passed in. sPage adds the
                    // suffix A, or AM for mobile, to the page names chosen below.
                    _product = "WMS";
                    sPage = "A";

                    if (!string.IsNullOrEmpty(sIsMobileDevice) && sIsMobileDevice == "Y")
                    {
                        sPage = "AM";
                    }
                }
                else if (!string.IsNullOrEmpty(strSSO))
                {
                    // ReportType, when present, replaces PageNo as the page selector.
                    if (!string.IsNullOrEmpty(sReportType))
                    {
                        _pageNo = sReportType;
                    }

                    if (string.IsNullOrEmpty(_product))
                    {
                        _product = "BO";
                    }

                    // The user and group codes and the manager id come from a User lookup by
                    // UserID and GroupId rather than from the request. Key is always replaced by
                    // SessionId here, even when SessionId is empty.
                    User userSession = new User(_userID, _groupId, false, true, "", "");

                    _userCode = userSession.UserCode;
                    _key = sSessionId;
                    _dealerCode = userSession.UserCode;
                    _groupCode = userSession.GroupCode;
                    _managerId = userSession.UserInfo.OMIP;

                    User userNetNet = new User(_userID, _groupId, _userCode, _groupCode, "", "", false);
                    // A second User built from the looked-up codes is kept in session under
                    // NetNetUser before the redirect.
                    SessionManager.AddSession("NetNetUser", userNetNet);
                }

                // Null, "1" and unknown page numbers all fall back to SendDataPG. For example,
                // PageNo 2 with sPage AM gives FundAllocationAM.aspx. Pages 5, 6, 11 and 12 use
                // fixed names without the suffix in this branch.
                string strPage = "SendDataPG" + sPage + ".aspx";
                switch (_pageNo)
                {
                    case null:
                        strPage = "SendDataPG" + sPage + ".aspx";
                        break;
                    case "1":           // --> RMS Related
                        strPage = "SendDataPG" + sPage + ".aspx";
                        break;
                    case "2":           // --> Fund Allocation
                        strPage = "FundAllocation" + sPage + ".aspx";
                        break;
                    case "3":           // --> Withdrawal Request
                        strPage = "FundAllocation" + sPage + ".aspx";
                        break;
                    case "4":
                        strPage = "FundsTransferReport" + sPage + ".aspx";
                        break;
                    case "5":
                        strPage = "frmFundWithdrawalCancellation.aspx";
                        break;
                    case "6":
                        strPage = "TransferToClientAccount.aspx";
                        break;
                    case "11":          // --> DPHoldingView
                        strPage = "DPHoldingViewM.aspx";
                        break;
                    case "12":          // --> DPTranReport
                        strPage = "DPTranReportM.aspx";
                        break;
                    default:            // --> RMS Related
                        strPage = "SendDataPG" + sPage + ".aspx";
                        break;

                }
                // The values are concatenated without URL escaping, so a value holding & or =
                // would split into extra parameters.
                string strGateway = "UserID=" + _userID + "&UserCode=" + _userCode + "&GroupId=" + _groupId + "&Product=" + _product + "&Key=" + _key + "&DealerCode=" + _dealerCode + "&GroupCode=" + _groupCode + "&ManagerId=" + _managerId;
                // Pages 2 and 3 share FundAllocation, and only Opt tells them apart: 0 for
                // allocation and 1 for withdrawal.
                if (_pageNo == "2")
                {
                    strGateway = strGateway + "&Opt=0";
                }
                else if (_pageNo == "3")
                {
                    strGateway = strGateway + "&Opt=1";
                }

                string strUrlPath = "~/PaymentGateway/";
                // Only the two depository pages, 11 and 12, live under DPGateway; every other page
                // is under PaymentGateway.
                if (_pageNo == "11" || _pageNo == "12")
                {
                    strUrlPath = "~/DPGateway/";
                }

                // The outgoing parameters are encrypted only when the incoming ones were, so a
                // plain API request is forwarded in plain text.
                if (strEncrypted.Length > 0)
                    strGateway = AES.Encrypt(strGateway);
                Response.Redirect(strUrlPath + strPage + "?" + strGateway, false);
            }
            else if (strEncrypted != string.Empty && !string.IsNullOrEmpty(_product) && _product == "WMS" && !string.IsNullOrEmpty(sIsMobileDevice) && sIsMobileDevice == "Y")
            {
                // This branch is reached only for a decrypted request with Product WMS and
                // IsMobileDevice Y, and only when neither API=Y nor SSO=Y was given. sPage is
                // still empty here, so the page suffix adds nothing.
                if (!string.IsNullOrEmpty(sReportType))
                {
                    _pageNo = sReportType;
                }

                User userSession = new User(_userID, _groupId, false, true, "", "");

                _userCode = userSession.UserCode;
                // Unlike the SSO branch, the passed Key is kept when SessionId is missing.
                if (!string.IsNullOrEmpty(sSessionId))
                    _key = sSessionId;
                _dealerCode = userSession.UserCode;
                _groupCode = userSession.GroupCode;
                _managerId = userSession.UserInfo.OMIP;

                User userNetNet = new User(_userID, _groupId, _userCode, _groupCode, "", "", false);
                SessionManager.AddSession("NetNetUser", userNetNet);

                string strPage = "SendDataPG" + sPage + ".aspx";
                switch (_pageNo)
                {
                    case null:
                        strPage = "SendDataPG" + sPage + ".aspx";
                        break;
                    case "1":           // --> RMS Related
                        strPage = "SendDataPG" + sPage + ".aspx";
                        break;
                    case "2":           // --> Fund Allocation
                        strPage = "FundAllocation" + sPage + ".aspx";
                        break;
                    case "3":           // --> Withdrawal Request
                        strPage = "FundAllocation" + sPage + ".aspx";
                        break;
                    case "4":
                        strPage = "FundsTransferReport" + sPage + ".aspx";
                        break;
                    case "5":
                        // With sPage empty this resolves to frmFundWithdrawalCancellation.aspx,
                        // the same page the first branch picks.
                        strPage = "frmFundWithdrawalCancellation" + sPage + ".aspx";
                        break;
                    case "6":
                        strPage = "TransferToClientAccount" + sPage + ".aspx";
                        break;
                    case "11":          // --> DPHoldingView
                        strPage = "DPHoldingViewM.aspx";
                        break;
                    case "12":          // --> DPTranReport
                        strPage = "DPTranReportM.aspx";
                        break;
                    default:            // --> RMS Related
                        strPage = "SendDataPG" + sPage + ".aspx";
                        break;

                }
                string strGateway = "UserID=" + _userID + "&UserCode=" + _userCode + "&GroupId=" + _groupId + "&Product=" + _product + "&Key=" + _key + "&DealerCode=" + _dealerCode + "&GroupCode=" + _groupCode + "&ManagerId=" + _managerId;
                if (_pageNo == "2")
                {
                    strGateway = strGateway + "&Opt=0";
                }
                else if (_pageNo == "3")
                {
                    strGateway = strGateway + "&Opt=1";
                }

                string strUrlPath = "~/PaymentGateway/";
                if (_pageNo == "11" || _pageNo == "12")
                {
                    strUrlPath = "~/DPGateway/";
                }

                // strEncrypted is always non-empty in this branch, so the parameters are always
                // encrypted here.
                if (strEncrypted.Length > 0)
                    strGateway = AES.Encrypt(strGateway);
                Response.Redirect(strUrlPath + strPage + "?" + strGateway, false);
            }
            else
            {
                // Requests matching neither branch, including failed decryption without API=Y,
                // return to trading menu 4 with an empty submenu.
                Response.Redirect("~/NetNetAllied.aspx?MenuId=" + HttpUtility.HtmlEncode("4") + "&SubMenuId=" + HttpUtility.HtmlEncode(""), false);
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so the user gets the page with no
            // redirect.
            LogWriter.WriteLog("SendData.aspx", "Process", ex.ToString(), "PG");
        }
    }

    /// <summary>
    /// Reads one parameter, either from the decrypted pairs or, when those are null, from the raw
    /// query string by name.
    /// </summary>
    private string GetQueryStringValues(string[] strEncryptedParams, string strKeyName)
    {
        string strKeyValue = string.Empty;
        try
        {
            if (strEncryptedParams == null)
            {
                strKeyValue = Request.QueryString[strKeyName];
            }
            else
            {
                strKeyValue = CommonMethods.FindValue(strEncryptedParams, strKeyName);
            }
        }
        catch (Exception ex)
        {
            // Any lookup failure is logged and turns into an empty string, so callers cannot tell
            // a failure from an absent key.
            LogWriter.WriteLog("SendData.aspx", "GetQueryStringValues", ex.ToString(), "PG");
        }
        return strKeyValue;
    }
}
