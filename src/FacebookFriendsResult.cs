/*
 * Models one page of a friends list response: the friend entries and their paging links.
 */
using System.Collections.Generic;

public class FacebookFriendsResult : FacebookBaseDTO
{
	public FacebookResultsPaging paging;
	public List<FacebookFriend> data = new List<FacebookFriend>();
}
