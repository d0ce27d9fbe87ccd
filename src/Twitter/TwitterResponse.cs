/*
 * Plain property holders: one for a token and its secret, the other also adding a user id and
 * screen name.
 */
namespace Twitter
{
	public class RequestTokenResponse
	{
		public string Token { get; set; }
		public string TokenSecret { get; set; }
	}

	public class AccessTokenResponse
	{
		public string Token { get; set; }
		public string TokenSecret { get; set; }
		public string UserId { get; set; }
		public string ScreenName { get; set; }
	}
}
