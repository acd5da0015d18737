/*
 * Version 1 endpoint: a numeric path gets the next item of that duration from
 * AdvertisementService, which also confirms it, and the item is written as camel-case JSON with
 * status 200. RunDuration always returns true, so these requests never reach the next middleware.
 * The JSON is serialized to a UTF-8 byte buffer, copied to the response body and flushed.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Owin;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RalneLin.Agent.Core.Web.Middlewares.V1
{
	[Preserve(AllMembers = true)]
	public class NextMiddleware : DurationBaseMiddleware
	{
		public NextMiddleware(OwinMiddleware next) : base(next) { }

		protected override async Task<bool> RunDuration(IOwinContext context, short duration)
		{
			// Gets or creates the service from the request-scoped provider stored by
			// DependencyInjectionMiddleware.
			var item = await IoC.GetOrCreateService<AdvertisementService>(context.GetRequestServices())
				.GetNextItemAndConfirm(duration);

			var res = context.Response;

			res.StatusCode = 200;
			res.ContentType = "application/json";

			await WriteJsonAsync(item, res.Body);

			return true;
		}

		private static async Task WriteXmlAsync(ItemV1 value, Stream targetStream)
		{
			using (var buffer = new MemoryStream())
			{
				await WriteXmlAsync(value, targetStream, buffer);
			}
		}

		private static async Task WriteXmlAsync(ItemV1 value, Stream targetStream, MemoryStream buffer)
		{
			var doc = GetXmlValue(value);
			SaveToBuffer(buffer, doc);
			await CopyToTargetAsync(targetStream, buffer);
			await FlushTargetAsync(targetStream);
		}

		private static async Task WriteJsonAsync(ItemV1 value, Stream targetStream)
		{
			// The resolver camel-cases property names, so, for example, a property named Source is
			// written as source.
			var json = JsonConvert.SerializeObject(value, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });

			var buffer = Encoding.UTF8.GetBytes(json);

			await CopyToTargetAsync(targetStream, new MemoryStream(buffer));
			await FlushTargetAsync(targetStream);
		}

		private static XDocument GetXmlValue(ItemV1 value)
			=> new XDocument(new XElement("Item", value.ToXml()));

		private static void SaveToBuffer(MemoryStream buffer, XDocument doc)
			=> doc.Save(buffer);

		private static Task CopyToTargetAsync(Stream targetStream, MemoryStream buffer)
		{
			// Rewinds so the whole buffer is copied, because a stream that was just written to
			// sits at its end and would copy nothing. A stream built from a byte array already
			// starts at 0, so the reset does no harm there.
			buffer.Position = 0;
			return buffer.CopyToAsync(targetStream);
		}

		private static Task FlushTargetAsync(Stream targetStream)
			=> targetStream.FlushAsync();
	}
}
