// Stands in for Android's Android.Views, Android.Widget and Android.Graphics.Drawables: views
// inflated from the app's layout XML (ids through its Resource class), toasts printed to standard
// output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        internal const int NoId = -1;

        public View(Context context)
        {
        }

        internal int Id { get; set; } = NoId;

        internal ViewGroup Parent { get; set; }

        /// <summary>
        /// Visible itself and every parent up.
        /// </summary>
        internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public event EventHandler Click;

        public View FindViewById(int id)
        {
            return Find(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        /// <summary>
        /// Runs the click handlers; true when there was one.
        /// </summary>
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal virtual View Find(int id)
        {
            return id != NoId && Id == id ? this : null;
        }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context)
        {
        }

        internal List<View> Children { get; } = new List<View>();

        internal void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        internal void RemoveView(View child)
        {
            child.Parent = null;
            Children.Remove(child);
        }

        internal override View Find(int id)
        {
            return base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        }
    }

    public class ContextThemeWrapper : Context
    {
        protected ContextThemeWrapper()
        {
        }

        public ContextThemeWrapper(Context @base, int themeResId)
        {
            // An id that is not one of the app's styles fails, as on Android.
            Package.ResourceName("Style", themeResId);
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        internal LayoutInflater(Context context)
        {
            this.context = context;
        }

        public LayoutInflater CloneInContext(Context newContext)
        {
            return new LayoutInflater(newContext);
        }

        /// <summary>
        /// Builds the views of the app's layout resource; with attachToRoot they go into root,
        /// which is then returned.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(Package.Layout(resource));
            if (root == null || !attachToRoot)
            {
                return view;
            }
            root.AddView(view);
            return root;
        }

        /// <summary>
        /// A tag names a class of Android.Widget or Android.Views; of the android: attributes it
        /// reads id, text (a @string/) and visibility.
        /// </summary>
        View Create(XElement element)
        {
            var tag = element.Name.LocalName;
            var type = typeof(View).Assembly.GetType("Android.Widget." + tag) ?? typeof(View).Assembly.GetType("Android.Views." + tag)
                ?? throw new InvalidOperationException($"Error inflating class {tag}");
            var view = (View)Activator.CreateInstance(type, context);
            foreach (var attribute in element.Attributes().Where(a => a.Name.Namespace == Package.AndroidNs))
            {
                var value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        view.Id = Package.ResourceId("Id", value.Substring(value.IndexOf('/') + 1));
                        break;
                    case "text":
                        ((Widget.TextView)view).Text = Package.GetString(Package.ResourceId("String", value.Substring(8)));
                        break;
                    case "visibility":
                        view.Visibility = Enum.Parse<ViewStates>(value, true);
                        break;
                }
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting raises CheckedChange only when the value changes.
        /// </summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// A click flips the button, then runs the click handlers.
        /// </summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        internal Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }
    }

    public enum ToastLength
    {
        Long = 1
    }

    /// <summary>
    /// A toast is printed to standard output when shown.
    /// </summary>
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Console.WriteLine($"Toast: {text}");
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        Drawable(byte[] bytes)
        {
            Bytes = bytes;
        }

        /// <summary>
        /// The encoded image, as read.
        /// </summary>
        internal byte[] Bytes { get; }

        /// <summary>
        /// Reads an encoded image from the stream; null when it holds no PNG or JPEG.
        /// </summary>
        public static Drawable CreateFromStream(Stream @is, string srcName)
        {
            using var buffer = new MemoryStream();
            @is.CopyTo(buffer);
            var bytes = buffer.ToArray();
            var png = bytes.Length > 8 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
            var jpeg = bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8;
            return png || jpeg ? new Drawable(bytes) : null;
        }
    }
}
