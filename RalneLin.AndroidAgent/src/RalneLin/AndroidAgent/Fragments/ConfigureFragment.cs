using System;
using System.IO;
using System.Security.Cryptography;
using QRCoder;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Threading.Tasks;
using RalneLin.Agent.Core.Services;
using RalneLin.Models.Displays;
using RalneLin.Agent.Core.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Android.Graphics.Drawables;
using RalneLin.AndroidAgent.Services;

namespace RalneLin.AndroidAgent.Fragments;

/// <summary>
/// Shows the pairing code and QR link until the display is paired, then tells the host activity.
/// </summary>
public class ConfigureFragment : Android.App.Fragment
{
    // The IConfigureCallback implemented by the host activity
    IConfigureCallback? callback;
    // A scope we create when the page is resumed (OnResume) 
    // and release when the page pauses (OnPause).
    IServiceScope? serviceScope;
    // The pair code service we create when the page becomes active and dispose when the page pauses.
    PairCodeService? pairCodeService;

    string? _pin;
    /// <summary>
    /// Setting the pin also updates the on-screen text when that view exists.
    /// </summary>
    string? Pin
    {
        get => _pin;
        set
        {
            _pin = value;
            var pinText = PinText;
            if (pinText != null)
            {
                pinText.Text = value;
            }
        }
    }

    /// <summary>
    /// Finds a view by its identifier in the view of this fragment.
    /// </summary>
    /// <param name="id">The resource identifier for the view.</param>
    /// <returns>The view.</returns>
    View? FindViewById(int id)
    {
        return this.View!.FindViewById(id);
    }

    /// <summary>
    /// Looked up in the activity rather than the fragment view, so it can be null before the layout
    /// is attached.
    /// </summary>
    TextView? PinText => Activity!.FindViewById(Resource.Id.pinText) as TextView;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // We need a callback to the configured activiy. 
        if (Activity is IConfigureCallback callbackActivity)
        {
            this.callback = callbackActivity;
        } 
        else
        {
            // Fails early so that StatusChanged can later call Configured without a null check.
            throw new Exception("The activity is not an IConfigureCallback");
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // your host activity's context
        var activity = Activity!;
        // The themed wrapper is disposed after inflation; the inflated views keep their own
        // reference to it.
        using var ctx = new ContextThemeWrapper(activity, Resource.Style.AppTheme);
        using var themedInflater = inflater.CloneInContext(ctx);

        return themedInflater!.Inflate(Resource.Layout.configure_fragment, container, false)!;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // The Pin is saved across recreations.
        this.Pin = savedInstanceState?.GetString("Pin");

        // Fire-and-forget: the QR bitmap is built off the UI thread and set once ready.
        LoadQrCodeImageAsync();

        var agentLink = (view.FindViewById(Resource.Id.agentLink) as TextView)!;
        var appSettings = IoC.Services.GetRequiredService<ApplicationSettings>();
        var linkText = GetText(Resource.String.agent_link);
        linkText = string.Format(linkText, appSettings.ClientEndpoint);
        agentLink.Text = linkText;

    }

    public override void OnResume()
    {
        base.OnResume();
        if (serviceScope == null)
        {
            // A scope is a service factory that allows the creation of scoped instances.
            var serviceScopeFactory = IoC.Services.GetRequiredService<IServiceScopeFactory>();
            serviceScope = serviceScopeFactory.CreateScope();
        }

        if (pairCodeService == null)
        {
            var options = new PairCodeService.Options(DisplayPlatformType.Android, StatusChanged);
            // Built from the scoped provider so its dependencies live only while the page is
            // resumed.
            pairCodeService = ActivatorUtilities.CreateInstance<PairCodeService>(serviceScope.ServiceProvider, options);
        }

        // Resumes with the last shown pin, so the same code can stay on screen after a pause.
        pairCodeService.Start(this.Pin);
    }

    public override void OnPause()
    {
        base.OnPause();

        // The service is disposed before its scope, because it was built from that scope's
        // provider.
        if (pairCodeService != null)
        {
            pairCodeService.Dispose();
            pairCodeService = null;
        }
        if (serviceScope != null)
        {
            serviceScope.Dispose();
            serviceScope = null;
        }
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);

        // Saved to recreate it in OnViewCreated.
        outState.PutString("Pin", this.Pin);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    private async void LoadQrCodeImageAsync()
    {
        var drawable = await Task.Run(() => GetQrCodeDrawable());
        // The view is looked up after the await; a fragment that lost its view meanwhile shows
        // nothing, and builds the code again when its view is created again.
        var imageView = View?.FindViewById(Resource.Id.qrCode) as ImageView;
        imageView?.SetImageDrawable(drawable);
    }

    static byte[] GetQRCodeImageBytes()
    {
        PayloadGenerator.Url generator = new("https://www.ralnelin.example/display/new");

        using var qrGenerator = new QRCodeGenerator();
        // ECC level Q tolerates about a quarter of the code being damaged or covered.
        QRCodeData qrCodeData = qrGenerator.CreateQrCode(generator.ToString(), QRCodeGenerator.ECCLevel.Q);
        using PngByteQRCode qrCode = new(qrCodeData);

        // Each QR module is drawn as 20 pixels, so a 25-module code yields a 500-pixel image.
        return qrCode.GetGraphic(20);
    }

    static Drawable GetQrCodeDrawable()
    {
        var imageBytes = GetQRCodeImageBytes();

        using var stream = new MemoryStream(imageBytes, false);

        return Drawable.CreateFromStream(stream, "png")!;
    }

    void ShowErrorMessage(string message, string? pin)
    {
        // Status callbacks can arrive off the UI thread, so view changes are posted to it.
        Activity!.RunOnUiThread(() =>
        {
            var messageText = (FindViewById(Resource.Id.messageText) as TextView)!;
            var agentLink = (FindViewById(Resource.Id.agentLink) as TextView)!;

            Pin = pin;

            agentLink.Visibility = ViewStates.Gone;
            messageText.Visibility = ViewStates.Visible;
            messageText.Text = message;
        });
    }

    void ShowPin(string pin)
    {
        Activity!.RunOnUiThread(() =>
        {
            var messageText = (FindViewById(Resource.Id.messageText) as TextView)!;
            var agentLink = (FindViewById(Resource.Id.agentLink) as TextView)!;
            Pin = pin;
            agentLink.Visibility = ViewStates.Visible;
            messageText.Visibility = ViewStates.Gone;
            messageText.Text = null;
        });
    }

    void StatusChanged(PairCodeService.PairCodeStatus status)
    {
        switch (status)
        {
            case PairCodeService.PairCodeStatus.NewPairCode:
                // The status arrives while pairCodeService is still set, because OnPause clears it
                // only after disposing the service.
                ShowPin(pairCodeService!.PairCode!);
                break;
            case PairCodeService.PairCodeStatus.ErrorGettingPairCode:
                ShowErrorMessage(GetString(Resource.String.cannot_connect_server), null);
                break;
            case PairCodeService.PairCodeStatus.ErrorLinkingDevice:
                ShowErrorMessage(GetString(Resource.String.invalid_configuration_code), pairCodeService!.PairCode!);
                break;
            case PairCodeService.PairCodeStatus.Done:
                callback!.Configured();
                break;
        }
    }

    /// <summary>
    /// The interface the host activity implements to be notified when the display is configured.
    /// </summary>
    public interface IConfigureCallback
    {
        void Configured();
    }
}
