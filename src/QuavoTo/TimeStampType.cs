/*
 * Lists the moments passed to IApiManager.UpdateTimeStamp, with fixed values 0 to 3 for login,
 * ticket use and purchases.
 */
namespace QuavoTo
{
    public enum TimeStampType
    {
        /// <summary>
        /// ログイン時
        /// </summary>
        LOGIN = 0,

        /// <summary>
        /// チケット消費時
        /// </summary>
        TICKET_CONSUMED = 1,

        /// <summary>
        /// ローカル課金時
        /// </summary>
        LOCAL_PURCHASE = 2,

        /// <summary>
        /// リモート課金時
        /// </summary>
        REMOTE_PURCHASE = 3

    }
}
