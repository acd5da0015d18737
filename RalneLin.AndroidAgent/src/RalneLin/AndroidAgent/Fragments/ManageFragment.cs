/*
 * Shows whether the HTTP server is running and which display is configured, and lets the user
 * start or stop the server, send logs, or clear the app's data. The constructor opens a service
 * scope that lasts until OnDestroy, and the dispatcher, logger and later services are resolved
 * from it. OnStart registers message watchers, which OnStop disposes, and then feeds the current
 * state through the same handlers. Every handler moves its view work onto the UI thread. Toggling
 * the button dispatches a start or stop message.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using RalneLin.Agent.Core.Helpers;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.Services;
using Android.Graphics.Drawables;
using Android.Util;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace RalneLin.AndroidAgent.Fragments;

public class ManageFragment : Android.App.Fragment
{
    /// <summary>
    /// Created in the constructor and disposed only in OnDestroy, so services resolved from it must
    /// not be used after the fragment is destroyed.
    /// </summary>
    readonly IServiceScope serviceScope;
    readonly IMessageDispatcher messageDispatcher;
    readonly ILogger<ManageFragment> logger;

    /// <summary>
    /// Null means no watchers are registered; OnStart fills it and OnStop disposes and clears it,
    /// so each start/stop pair registers exactly once.
    /// </summary>
    DisposableList? onStartWatchers;

    public ManageFragment()
    {
        // A scope in which travels this fragment.
        this.serviceScope = IoC.NewScope(IoC.Services);

        // The provider of the scope
        var serviceProvider = serviceScope.ServiceProvider;

        this.messageDispatcher = serviceProvider.GetRequiredService<IMessageDispatcher>();
        this.logger = serviceProvider.GetRequiredService<ILogger<ManageFragment>>();
    }

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // Use this to return your custom view for this Fragment
        return inflater.Inflate(Resource.Layout.manage_fragment, container, false);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Handlers are attached to the freshly inflated view's controls, so a recreated view gets
        // its own subscriptions.
        GetManageAgentButton().CheckedChange += ManageAgentButton_CheckChange;
        GetSendLogsButton().Click += SendLogsButton_ClickAsync;
        view.FindViewById<Button>(Resource.Id.clearDisplayButton)!.Click += ClearDisplayButton_Click;
    }

    public override void OnStart()
    {
        base.OnStart();

        var settings = this.serviceScope.ServiceProvider.GetRequiredService<ApplicationSettings>();

        // Guards against registering a second set of watchers if OnStart runs again before OnStop
        // has cleared the list.
        if (this.onStartWatchers == null)
        {
            this.onStartWatchers = new DisposableList()
            {
                messageDispatcher.Register<HttpServerStatusChanged>(OnHttpServerStatusChanged),
                messageDispatcher.Register<DisplayInfoChanged>(DisplayInfoChanged)
            };
        }

        // Pushes the current server state and display through the same handlers as the messages,
        // so the view is filled at once instead of waiting for the next change.
        var isRunning = serviceScope.ServiceProvider.GetRequiredService<IServiceManager>().IsHttpServiceRunning;
        OnHttpServerStatusChanged(new HttpServerStatusChanged(isRunning: isRunning));

        DisplayInfoChanged(new DisplayInfoChanged(settings.CurrentDisplay));
    }

    public override void OnResume()
    {
        base.OnResume();

        // Re-enabled here because a successful send leaves the button disabled; only a failure
        // re-enables it inside the click handler.
        this.GetSendLogsButton().Enabled = true;
    }

    public override void OnStop()
    {
        base.OnStop();

        onStartWatchers?.Dispose();
        onStartWatchers = null;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // The scope lives as long as the fragment.
        serviceScope.Dispose();
    }

    Button GetSendLogsButton()
    {
        return View!.FindViewById<Button>(Resource.Id.buttonDebug)!;
    }

    ToggleButton GetManageAgentButton()
    {
        return View!.FindViewById<ToggleButton>(Resource.Id.manageAgentButton)!;
    }

    /// <summary>
    /// A null Info leaves the name text empty and makes the institution text read just "por ",
    /// because concatenating with null adds nothing.
    /// </summary>
    private void DisplayInfoChanged(DisplayInfoChanged changed)
    {
        this.Activity!.RunOnUiThread(() =>
        {
            this.View!.FindViewById<TextView>(Resource.Id.displayName)!.Text = changed.Info?.Name;
            this.View!.FindViewById<TextView>(Resource.Id.displayInstitutionName)!.Text = "por " + changed.Info?.GetDisplayName();
        });
    }

    #region ServiceManager

    void OnHttpServerStatusChanged(HttpServerStatusChanged status)
    {
        this.Activity!.RunOnUiThread(() =>
        {
            // Setting Checked raises CheckedChange, so the handler is off meanwhile: a status
            // update dispatches no start or stop message.
            var button = this.GetManageAgentButton();
            button.CheckedChange -= ManageAgentButton_CheckChange;
            button.Checked = status.IsRunning;
            button.CheckedChange += ManageAgentButton_CheckChange;
        });
    }

    /// <summary>
    /// Checked dispatches StartHttpServer and unchecked dispatches StopHttpServer; a dispatch
    /// failure is only logged, and the toggle keeps its new position.
    /// </summary>
    void ManageAgentButton_CheckChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            if (e.IsChecked)
            {
                this.messageDispatcher.Dispatch(new StartHttpServer());
            }
            else
            {
                this.messageDispatcher.Dispatch(new StopHttpServer());
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error dipatching HTTP server message");
        }
    }

    #endregion

    #region Debug

    /// <summary>
    /// The button stays disabled while logs are zipped and sent. On success it remains disabled
    /// until the next OnResume; on failure it is re-enabled and the error is logged with event id
    /// 9.
    /// </summary>
    private async void SendLogsButton_ClickAsync(object? sender, EventArgs e)
    {
        try
        {
            this.GetSendLogsButton().Enabled = false;
            // Resolved from the fragment's scope, so the sender shares the lifetime of this
            // fragment.
            var logSender = this.serviceScope.ServiceProvider.GetRequiredService<LogSenderService>();
            await logSender.ZipAndSendLogs();
        }
        catch (Exception ex)
        {
            this.GetSendLogsButton().Enabled = true;
            logger.LogError(9, ex, "Faield to send logs");
        }
    }

    private async void ClearDisplayButton_Click(object? sender, EventArgs e)
    {
        var result = await Helpers.AlertDialogHelper.ShowConfirmDialogAsync(
            this.Activity!,
            "Are you sure you want to clear the data?",
            "This action will close the agent, and you will need to configure the agent again.",
            Resource.Style.ClearDataDialogTheme);

        // Only the positive button yields true; false, or null from a neutral choice, leaves the
        // data untouched.
        if (result == true)
        {
            ClearData();
        }
    }

    void ClearData()
    {
        try
        {
            // Let's clear this ourselves, because android sometimes don't do it.
            string pkgName = this.Activity!.ApplicationContext!.PackageName!;
            // Runs "pm clear" for this package as a separate process; Exec returns once the
            // process starts, so the catch sees only a failure to launch it, not the command's
            // outcome.
            Java.Lang.Runtime.GetRuntime()!.Exec(new string[] { "pm", "clear", pkgName });
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error clearing application data");

            // Falls back to telling the user to clear the data from the system settings.
            Toast.MakeText(Activity!.ApplicationContext, "Error clearing application data. \nPlease use android settings to perform this task.", ToastLength.Long)!.Show();
        }
    }

    #endregion
}
