using System.Text;
using System.Threading.Tasks;
using RalneLin.Agent.Core.ViewModels;
using Microsoft.Owin;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	public partial class HtmlMiddleware
	{
		/// <summary>
		/// Writes the ad's page, or only logs when its file type has no template.
		/// </summary>
		private Task WriteItemHtmlAsync(IOwinContext context, ItemV2 item)
		{
			return GetItemTag(item).Match(async html =>
			{
				var res = context.Response;

				res.ContentType = "text/html";
				res.ContentLength = Encoding.UTF8.GetByteCount(html);

				await res.WriteAsync(html);
			}, LogUnknownFileType);
		}
	}
}
