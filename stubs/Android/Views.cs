// Stand-in for Xamarin's Mono.Android: Android.Views, Android.Widget and Android.Support.V4.View.
// Layouts are inflated from the app's Resources/layout/*.axml (element name -> view class through the
// Register attribute, @+id/X -> Resource.Id.X of the app, LayoutParameters of the parent's kind).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Imitates the Android view classes the app uses. Views form parent-child trees through
    /// ViewGroup.AddView, and LayoutInflater builds those trees from the app's layout files.
    /// Lookups by id walk each tree depth-first. Widgets keep only the state the device prints or
    /// drives: text, check state, seek progress, list rows and the pager's instantiated pages.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Center = 17 }

    [Flags]
    public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }

    public enum FocusSearchDirection { Down = 130 }

    [Register("android/view/View")]
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public int MeasuredHeight { get; private set; }
        internal ViewGroup Parent;

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        internal bool DispatchTouch()
        {
            var args = new TouchEventArgs(false);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>Unspecified measure: a view takes its set height, or one 48dp row at density 2.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The width and height specs are ignored here, unlike Android, which measures from
            // them; the result is the layout height or 96.
            MeasuredHeight = LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 96;
        }

        /// <summary>
        /// Returns only whether the view is visible, unlike Android, which also requires the view
        /// to be focusable and actually moves focus.
        /// </summary>
        public bool RequestFocus(FocusSearchDirection direction) { return Visibility == ViewStates.Visible; }

        public T FindViewById<T>(int id) where T : View { return (T)Find(id); }

        internal virtual View Find(int id) { return Id == id ? this : null; }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context) { }

        internal readonly List<View> Children = new List<View>();

        public void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public void RemoveView(View view)
        {
            Children.Remove(view);
            view.Parent = null;
        }

        internal virtual LayoutParams NewLayoutParams(int width, int height) { return new MarginLayoutParams(width, height); }

        internal override View Find(int id)
        {
            return base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int TopMargin { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Host.ResourceName("Layout", resource);
            var file = name == null ? null : Path.Combine(Host.AppDir, "Resources", "layout", name + ".axml");
            if (file == null || !File.Exists(file))
                throw new Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            var view = Build(XDocument.Load(file).Root, root);
            // With a root and attachToRoot this returns the inflated view, whereas Android's
            // inflate returns the root itself.
            if (root != null && attachToRoot) root.AddView(view);
            return view;
        }

        View Build(XElement element, ViewGroup parent)
        {
            var name = element.Name.LocalName;
            var type = name.Contains('.') ? Host.JavaType(name.Replace('.', '/'))
                : Host.JavaType("android/widget/" + name) ?? Host.JavaType("android/view/" + name);
            if (type == null) throw new InvalidOperationException("Binary XML: Error inflating class " + name);
            var view = (View)Activator.CreateInstance(type, context);
            int width = Size(element, "layout_width"), height = Size(element, "layout_height");
            // Without a parent the top view gets plain LayoutParams; Android's inflater leaves
            // them unset when no root is given.
            view.LayoutParameters = parent != null ? parent.NewLayoutParams(width, height) : new ViewGroup.LayoutParams(width, height);

            var id = (string)element.Attribute(XName.Get("id", AndroidNs));
            if (id != null) view.Id = Host.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            var text = (string)element.Attribute(XName.Get("text", AndroidNs));
            if (text != null && view is Widget.TextView textView)
                textView.Text = text.StartsWith("@string/") ? Host.Strings[text.Substring(8)] : text;
            var visibility = (string)element.Attribute(XName.Get("visibility", AndroidNs));
            if (visibility != null) view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);

            if (view is ViewGroup group)
                foreach (var child in element.Elements()) group.AddView(Build(child, group));
            return view;
        }

        static int Size(XElement element, string attribute)
        {
            var value = (string)element.Attribute(XName.Get(attribute, AndroidNs));
            if (value == null || value == "wrap_content") return -2;
            if (value == "match_parent" || value == "fill_parent") return -1;
            // Only leading digits are read and doubled, whatever the unit, so "12sp" and "12px"
            // both give 24; Android converts each unit by the screen's metrics.
            return int.Parse(new string(value.TakeWhile(char.IsDigit).ToArray())) * 2;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    [Register("android/widget/TextView")]
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        internal string Icon;
        /// <summary>
        /// Empty body: the color is dropped, unlike Android, which applies it.
        /// </summary>
        public void SetTextColor(Color color) { }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            // Only the left drawable's name is kept; Android sets all four.
            Icon = left?.Name;
        }
    }

    [Register("android/widget/Button")]
    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }

        public virtual bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public virtual void Toggle() { Checked = !Checked; }
    }

    /// <summary>A tap checks it; checking one unchecks the others of its RadioGroup.</summary>
    [Register("android/widget/RadioButton")]
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        public override bool Checked
        {
            get { return base.Checked; }
            set
            {
                base.Checked = value;
                if (value && Parent is RadioGroup group)
                    foreach (var other in group.Children.OfType<RadioButton>().Where(b => b != this)) other.Checked = false;
            }
        }

        public override void Toggle() { if (!Checked) Checked = true; }
    }

    [Register("android/widget/ImageView")]
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        internal string Image;

        /// <summary>As on Android, a resource that cannot be found leaves no image and logs a warning.</summary>
        public void SetImageResource(int resId)
        {
            Image = null;
            if (resId == 0) return;
            try { Image = Context.Resources.GetDrawable(resId).Name; }
            catch (Content.Res.Resources.NotFoundException e) { Console.Error.WriteLine("W/ImageView: Unable to find resource: " + resId + " " + e.Message); }
        }

        /// <summary>
        /// Empty body: the scale type is not stored, unlike Android.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType() { }
            public static ScaleType CenterCrop { get; } = new ScaleType();
        }
    }

    [Register("android/widget/SeekBar")]
    public class SeekBar : View
    {
        int progress;
        IOnSeekBarChangeListener listener;
        public SeekBar(Context context) : base(context) { }

        public int Progress
        {
            get { return progress; }
            set { SetProgress(value, false); }
        }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) { listener = l; }

        /// <summary>The user drags the thumb to a value.</summary>
        internal void Drag(int value)
        {
            listener?.OnStartTrackingTouch(this);
            SetProgress(value, true);
            listener?.OnStopTrackingTouch(this);
        }

        void SetProgress(int value, bool fromUser)
        {
            // Clamps to 0..100 with no settable maximum; Android clamps to the bar's max, which
            // defaults to 100.
            value = Math.Max(0, Math.Min(100, value));
            if (value == progress) return;
            progress = value;
            listener?.OnProgressChanged(this, value, fromUser);
        }

        public interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    [Register("android/widget/LinearLayout")]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    [Register("android/widget/RelativeLayout")]
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    [Register("android/widget/RadioGroup")]
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
    }

    [Register("android/widget/TableLayout")]
    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }
    }

    [Register("android/widget/TableRow")]
    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
    }

    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>Builds a row for every adapter position when the adapter is set.</summary>
    [Register("android/widget/ListView")]
    public class ListView : AdapterView
    {
        IListAdapter adapter;
        internal int Selection;
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                Children.Clear();
                Selection = 0;
                if (adapter == null) return;
                // Every row is built at once; Android's ListView builds only the rows it lays out,
                // and recycles them.
                for (int i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
            }
        }

        public void SetSelection(int position) { Selection = position; }
    }
}

namespace Android.Support.V4.View
{
    using Android.Views;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new NotSupportedException("Required method instantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("Required method destroyItem was not overridden");
        }
    }

    /// <summary>Keeps the current page and its neighbours instantiated through the adapter.</summary>
    [Register("android/support/v4/view/ViewPager")]
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        IOnPageChangeListener listener;
        internal readonly SortedDictionary<int, Java.Lang.Object> Items = new SortedDictionary<int, Java.Lang.Object>();

        public ViewPager(Context context) : base(context) { }

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null)
                    foreach (var item in Items.ToList()) adapter.DestroyItem(this, item.Key, item.Value);
                Items.Clear();
                adapter = value;
                current = 0;
                if (adapter != null) Populate();
            }
        }

        /// <summary>Ignored without an adapter; a change instantiates the new neighbours, then OnPageSelected.</summary>
        public int CurrentItem
        {
            get { return current; }
            set
            {
                if (adapter == null || adapter.Count == 0) return;
                value = Math.Max(0, Math.Min(adapter.Count - 1, value));
                if (value == current && Items.Count > 0) return;
                current = value;
                Populate();
                // Only OnPageSelected is called; Android's pager also calls OnPageScrolled and
                // OnPageScrollStateChanged as pages move.
                listener?.OnPageSelected(value);
            }
        }

        public void SetOnPageChangeListener(IOnPageChangeListener l) { listener = l; }

        internal View CurrentPage => Items.TryGetValue(current, out var key) ? Children.FirstOrDefault(c => adapter.IsViewFromObject(c, key)) : null;

        void Populate()
        {
            foreach (var item in Items.Where(i => Math.Abs(i.Key - current) > 1).ToList())
            {
                Items.Remove(item.Key);
                adapter.DestroyItem(this, item.Key, item.Value);
            }
            foreach (var position in new[] { current, current - 1, current + 1 })
                if (position >= 0 && position < adapter.Count && !Items.ContainsKey(position))
                    Items[position] = adapter.InstantiateItem(this, position);
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}
