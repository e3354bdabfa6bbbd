/*
 * Pairs an image path with a type code and a site URL.
 */
namespace Jalriren.VO
{
	public class IntroduceImageVO
	{
		public int		type;
		public string	path;
		public string	site_url;
	}
}
