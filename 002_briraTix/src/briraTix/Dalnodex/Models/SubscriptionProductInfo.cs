/*
 * Store subscription entry with per-store ids, display text, period, type, price and active flag.
 * InAppController fills in price and description from the store.
 */
namespace briraTix.Dalnodex.Models
{
	public class SubscriptionProductInfo
	{
        public string id;

        public string productID;

		public string appleID;

		public string googleID;

		public string macID;
        
		public string name;

        public string description;

		public int period;

		public string type;
        
		public string price;

		public string reference;
        
		public bool active; //if product is active or not.
		
	}
}
