/*
 * Carries the OMIP text that User's store look-up copies from Users.xml.
 */
namespace LORVETRO.TradingBL
{
    public class UserInfo
    {
        public string OMIP { get; set; }
    }
}
