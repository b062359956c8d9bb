/*
 * Carries a choice between Top and All; an unset field reads as Top, which is value 0.
 */
namespace briraTix.Dalnodex.Events.Models {
	public class OnRequestPopular {
		public enum SearchOption {
			Top,
			All
		}
		public SearchOption SearchOptionType;
	}
}
