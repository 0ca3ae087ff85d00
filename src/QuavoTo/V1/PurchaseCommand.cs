/*
 * Holds the key of a purchase marker; ToString formats its id and key as one line.
 */
namespace QuavoTo.V1
{
    // purchase(key): 購入区間の印 (実行時は何もしない)
    public class PurchaseCommand : CommandV1
    {
        public string key;

        public override string ToString()
        {
            return "ID : " + Id + " PURCHASE : " + key;
        }
    }
}
