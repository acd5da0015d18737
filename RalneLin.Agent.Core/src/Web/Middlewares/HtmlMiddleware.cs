/*
 * Serves HTML for the display. A numeric path asks AdvertisementService for the next item of that
 * duration and renders either the advertisement or a placeholder page, and /index.html renders the
 * placeholder page with no item. The Handlebars templates for the placeholder, image and video
 * pages are each compiled once per middleware instance, on first use. The placeholder uses the
 * item's image or video template when the item has one of those file types, and otherwise a
 * default page that describes the configured display from ApplicationSettings.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Model;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.ViewModels;
using RalneLin.Agent.Core.Web.Html;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using ElemarJR.FunctionalCSharp;
using HandlebarsDotNet;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Owin;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using static RalneLin.Agent.Core.Helpers.TaskHelpers;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public partial class HtmlMiddleware : DurationBaseMiddleware
	{
		private readonly ApplicationSettings settings;
		private readonly ILogger<HtmlMiddleware> logger;

		private readonly Lazy<Func<object, string>> PlaceholderFunc = new Lazy<Func<object, string>>(()
			=> Handlebars.Compile(Files.Placeholder));

		private readonly Lazy<Func<object, string>> ImageTemplateFunc = new Lazy<Func<object, string>>(()
			=> Handlebars.Compile(Files.Image));

		private readonly Lazy<Func<object, string>> VideoTemplateFunc = new Lazy<Func<object, string>>(()
			=> Handlebars.Compile(Files.Video));

		private readonly PathString indexPath = new PathString("/index.html");

		public HtmlMiddleware(OwinMiddleware next) : base(next)
		{
			logger = IoC.Services.GetRequiredService<ILogger<HtmlMiddleware>>();
			settings = IoC.GetOrCreateService<ApplicationSettings>(IoC.Services);
		}

		protected override async Task<bool> RunDuration(IOwinContext context, short duration)
		{
			// Reads the request-scoped provider that DependencyInjectionMiddleware stored earlier
			// in the pipeline.
			var advertisementService = context.GetRequestServices().GetService<AdvertisementService>();
			var item = await advertisementService.GetNextItemV2(duration, TemplateType.Horizontal, "2.0");

			var handling = false;

			if (item.ItemType == ItemTypeV2.Advertisement)
			{
				logger.LogInformation("Rendering print {Source} ({PrintId})", item.Source, item.PrintId);

				await WriteItemHtmlAsync(context, item);

				handling = true;
			}

			if (!handling)
			{
				logger.LogInformation("Rendering Placeholder");

				await RenderIndex(context, item);
			}

			// Always true, even when the placeholder was rendered, so a numeric path never reaches
			// Else or the next middleware.
			return true;
		}

		protected override async Task Else(IOwinContext context)
		{
			if (context.Request.Path.StartsWithSegments(indexPath))
			{
				// Passes no item, so the Match in RenderIndex takes the default placeholder
				// branch.
				await RenderIndex(context, (ItemV2)null);
				return;
			}

			await base.Else(context);
		}

		private async Task RenderIndex(IOwinContext context, Option<ItemV2> item)
		{
			try
			{
				// With an item present the page uses its custom placeholder; with no item it gets
				// the default page built from settings.
				var placeholderString = item.Match(GetCustomPlaceholderString, GetDefaultPlaceholderString);

				var res = context.Response;

				res.ContentType = "text/html";
				// Length is the UTF-8 byte count, not the character count: each é in the page adds
				// two bytes but counts as one character.
				res.ContentLength = Encoding.UTF8.GetByteCount(placeholderString);

				await res.WriteAsync(placeholderString);
			}
			catch (Exception ex)
			{
				// Rendering or settings errors are logged and an empty body is written, so the
				// exception does not propagate.
				logger.LogError(ex, "Error to render content HtmlMiddleware");
				await context.Response.WriteAsync(string.Empty);
			}
		}

		private string GetCustomPlaceholderString(ItemV2 item)
		{
			IDictionary<string, object> GetCustomPlaceholderModel()
				=> new Dictionary<string, object>
				{
					["IsPlaceholder"] = true,
					["IsVideoPlaceholder"] = item.FileType == FileType.Video,
					["Source"] = item.Source,
					["Watermark"] = settings.Watermark
				};

			// File types other than image and video fall back to the default page, and the item is
			// ignored.
			switch (item.FileType)
			{
				case FileType.Image:
					return ImageTemplateFunc.Value(GetCustomPlaceholderModel());
				case FileType.Video:
					return VideoTemplateFunc.Value(GetCustomPlaceholderModel());
				default:
					return GetDefaultPlaceholderString();
			}
		}

		/// <summary>
		/// HasDisplay and NoDisplay are always opposite, so the template can branch on either; with
		/// no current display HasDisplay is false and Id and Name are null.
		/// </summary>
		private string GetDefaultPlaceholderString() =>
			PlaceholderFunc.Value(
				new
				{
					HasDisplay = settings.CurrentDisplay?.GetDisplayName() != null,
					NoDisplay = settings.CurrentDisplay?.GetDisplayName() == null,
					Display = new
					{
						Id = settings.CurrentDisplay?.GetDisplayName(),
						Name = settings.CurrentDisplay?.DisplayName,
						Url = settings.CurrentDisplay.GetDisplaysUrl(settings)
					}
				});

		private Option<string> GetItemTag(ItemV2 item)
		{
			switch (item.FileType)
			{
				case FileType.Image:
					return ImageTemplateFunc.Value(item);
				case FileType.Video:
					return VideoTemplateFunc.Value(item);
				default:
					return (string)null;
			}
		}

		private Task LogUnknownFileType()
		{
			logger.LogWarning(@"Unknown file type. Can't render the template for the AD");
			return CompletedTask;
		}
	}
}
