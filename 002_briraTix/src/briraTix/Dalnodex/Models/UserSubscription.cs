/*
 * One subscription record: store, owner GUID, effective and expiry dates, status and reference.
 * UserProfile counts only status 1 as active.
 */
using System;
namespace briraTix.Dalnodex.Models
{
	public class UserSubscription
	{
		public int id_subscription;

		public string store;


		public string userProfileGUID;

		public DateTime effective_date;

		public DateTime expiration_date;

		public int status;
	
		public string reference;
	
	}
}
