/*
 * Shows a themed confirm dialog and exposes the user's choice as a task. Positive yields true,
 * negative yields false, and the optional neutral button yields null.
 */
using Android.App;
using Android.Content;
using System;
using System.Threading.Tasks;

namespace RalneLin.AndroidAgent.Helpers;

public static class AlertDialogHelper
{
    public static Task<bool?> ShowConfirmDialogAsync(
        Context activityContext,
        string title,
        string message,
        int themeResId = Resource.Style.ConfirmDialogTheme,
        string? positiveText = null,
        string? negativeText = null,
        string? neutralText = null)
    {
        // TrySetResult is used in every callback so that only the first completion sets the result
        // and later ones are ignored.
        var tcs = new TaskCompletionSource<bool?>();

        using var builder = new AlertDialog.Builder(activityContext, themeResId);
        builder
            .SetTitle(title)
            .SetMessage(message)
            // default texts from resources if null
            .SetPositiveButton(positiveText ?? activityContext.GetString(Android.Resource.String.Yes), (_, __) => tcs.TrySetResult(true))
            .SetNegativeButton(negativeText ?? activityContext.GetString(Android.Resource.String.No), (_, __) => tcs.TrySetResult(false));

        // The neutral button exists only when its text is given, so without it no button produces
        // null.
        if (neutralText != null)
        {
            builder.SetNeutralButton(neutralText, (_, __) => tcs.TrySetResult(null));
        }

        builder.Show();

        // Returned right after Show; the task completes later, when a button callback runs.
        return tcs.Task;
    }
}
