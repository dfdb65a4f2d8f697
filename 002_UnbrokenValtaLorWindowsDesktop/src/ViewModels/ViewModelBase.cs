/*
 * Provides a base for view models that share one application-wide color theme and keep a reference
 * to their WPF view. InitializeColors reads the color settings from Root.DataManager.Settings into
 * static fields that every instance shares. Each brush property wraps its field in a new
 * SolidColorBrush, and NotifyColors raises change notifications so bound views read the brushes
 * again. AttachView stores the view handed over through Caliburn.Micro's IViewAware and raises
 * ViewAttached. Dispose releases that view by clearing image sources and disposing disposable
 * elements in its logical tree, and static helpers walk the logical and visual trees depth first.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Caliburn.Micro;
    using Unbroken.ValtaLor.Windows.Desktop.Controls;
    using Unbroken.ValtaLor.Windows.Desktop.Views;

    /// <summary>
    /// A base class for view models that expose the theme brushes and track their view.
    /// </summary>
    public abstract class ViewModelBase : PropertyChangedBase, IViewAware, IDisposable
    {
        /// <summary>
        /// These static colors are shared by every instance and are written only by
        /// InitializeColors. Until it runs, each one holds default(Color), which is transparent
        /// black, so every brush below starts out invisible.
        /// </summary>
        private static Color boxSelectBorderColor;
        private static Color sideBarBackgroundColor;
        private static Color controlsBackgroundColor;
        private static Color buttonForegroundColor;
        private static Color buttonBackgroundColor;
        private static Color buttonBorderColor;
        private static Color hoverButtonBackgroundColor;
        private static Color hoverButtonBorderColor;
        private static Color hoverButtonForegroundColor;
        private static Color disabledButtonForegroundColor;
        private static Color disabledButtonBackgroundColor;
        private static Color disabledButtonBorderColor;
        private static Color focusedButtonBorderColor;
        private static Color separatorColor;
        private static Color searchForegroundColor;
        private static Color fadedSearchForegroundColor;
        private static Color searchBackgroundColor;
        private static Color fadedForegroundColor;
        private static Color foregroundColor;
        private static Color hoverSelectionForegroundColor;
        private static Color hoverSelectionBackgroundColor;
        private static Color hoverForegroundColor;
        private static Color hoverBackgroundColor;
        private static Color selectionForegroundColor;
        private static Color selectionBackgroundColor;
        private static Color contentAlternateBackgroundColor;
        private static Color contentBackgroundColor;
        private static Color controlsButtonHoverColor;
        private static Color solidContentBackgroundColor;
        private static Color fadedSelectionBackgroundColor;
        private static Color searchHoverBackgroundColor;
        
        /// <summary>
        /// Protected so derived classes can test it; it becomes true only through Dispose(true).
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Occurs when the view is attached.
        /// </summary>
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        /// <summary>Initializes the colors.</summary>
        public static void InitializeColors()
        {
            // Color.Multiply scales each scRGB channel, alpha included, by the factor. Here 1.85
            // brightens the selected background: a channel at 0.4 becomes 0.74. A channel at 0
            // stays 0 under any factor.
            boxSelectBorderColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.SelectedBackgroundColor), 1.85f);
            sideBarBackgroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.LightBackgroundColor);
            controlsBackgroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.DarkBackgroundColor);
            // The two content backgrounds come from fixed colors rather than from settings, so a
            // change of theme leaves them as they are.
            contentBackgroundColor = ColorHelper.ConvertColor(230, System.Drawing.ColorTranslator.FromHtml("#000000"));
            contentAlternateBackgroundColor = ColorHelper.ConvertColor(20, System.Drawing.ColorTranslator.FromHtml("#FFFFFF"));
            selectionBackgroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.SelectedBackgroundColor);
            selectionForegroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor);
            hoverBackgroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor);
            hoverForegroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor);
            // The hover selection uses the same source color as the box select border but a
            // smaller factor, 1.5 against 1.85, so a channel at 0.4 becomes 0.6 here.
            hoverSelectionBackgroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.SelectedBackgroundColor), 1.5f);
            hoverSelectionForegroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor);
            foregroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor);
            // The numeric first argument is the only difference from the plain foreground
            // conversion above. The same pattern, with 150 and 50, gives the faded search and
            // disabled button foregrounds.
            fadedForegroundColor = ColorHelper.ConvertColor(80, Root.DataManager.Settings.ForegroundColor);
            // The search box uses a factor of 4 and its hover state 5, so a light background
            // channel at 0.1 becomes 0.4 and 0.5, and hovering is one step brighter.
            searchBackgroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.LightBackgroundColor), 4);
            searchHoverBackgroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.LightBackgroundColor), 5);
            searchForegroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor);
            fadedSearchForegroundColor = ColorHelper.ConvertColor(150, Root.DataManager.Settings.ForegroundColor);
            // The separator doubles the light background, which places it between the side bar
            // color and the search box color.
            separatorColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.LightBackgroundColor), 2);
            // The normal button background and border, and also the disabled background and border
            // below, all take 0.85 of the highlighted background. Enabled and disabled buttons
            // therefore differ only in their foreground.
            buttonBackgroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor), 0.85f);
            buttonForegroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor), 0.9f);
            buttonBorderColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor), 0.85f);
            hoverButtonBackgroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor), 1.5f);
            hoverButtonForegroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.ForegroundColor);
            // Both border colors come from the highlighted border setting. Focus uses 6 and hover
            // 3.5, so a focused border is brighter than a hovered one.
            hoverButtonBorderColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBorderColor), 3.5f);
            disabledButtonForegroundColor = ColorHelper.ConvertColor(50, Root.DataManager.Settings.ForegroundColor);
            disabledButtonBackgroundColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor), 0.85f);
            disabledButtonBorderColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor), 0.85f);
            focusedButtonBorderColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBorderColor), 6);
            // With a factor of 20, any channel above 0.05 reaches or passes full intensity, so
            // this hover color is close to a saturated form of the selected background.
            controlsButtonHoverColor = Color.Multiply(ColorHelper.ConvertColor(Root.DataManager.Settings.SelectedBackgroundColor), 20);
            solidContentBackgroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.HighlightedBackgroundColor);
            // The light background is taken to brightness 0.1 and then given the box opacity
            // setting as its alpha, so that setting must lie in the byte range 0 to 255. After
            // this last field, the method also replaces the application's implicit ContextMenu
            // style with a border brush from the menu border setting. It skips that step when
            // Application.Current is null.
            fadedSelectionBackgroundColor = ColorHelper.ChangeAlpha(ColorHelper.GetColorAtBrightness(ColorHelper.ConvertColor(Root.DataManager.Settings.LightBackgroundColor), 0.1), (byte)(Root.DataManager.Settings.BoxBackgroundOpacity));
            // the drop-down and context menus' border (Options, Colors)
            if (Application.Current != null)
                Application.Current.Resources[typeof(ContextMenu)] = new Style(typeof(ContextMenu)) { Setters = { new Setter(Control.BorderBrushProperty, new SolidColorBrush(ColorHelper.ConvertColor(Root.DataManager.Settings.MenuBorderColor))) } };
        }

        /// <summary>
        /// Notifies the colors.
        /// </summary>
        public virtual void NotifyColors()
        {
            // InitializeColors only rewrites static fields and raises nothing, so call this on
            // each live instance afterwards; otherwise bindings keep their old brushes. It is
            // virtual so derived view models can notify their own color properties as well.
            NotifyOfPropertyChange(() => BoxSelectBorderBrush);
            NotifyOfPropertyChange(() => FocusedButtonBorderBrush);
            NotifyOfPropertyChange(() => ButtonBorderBrush);
            NotifyOfPropertyChange(() => HoverButtonBackgroundBrush);
            NotifyOfPropertyChange(() => HoverButtonForegroundBrush);
            NotifyOfPropertyChange(() => HoverButtonBorderBrush);
            NotifyOfPropertyChange(() => DisabledButtonBackgroundBrush);
            NotifyOfPropertyChange(() => DisabledButtonForegroundBrush);
            NotifyOfPropertyChange(() => DisabledButtonBorderBrush);
            NotifyOfPropertyChange(() => SideBarBackgroundBrush);
            NotifyOfPropertyChange(() => ControlsBackgroundBrush);
            NotifyOfPropertyChange(() => ContentBackgroundBrush);
            NotifyOfPropertyChange(() => ContentAlternateBackgroundBrush);
            NotifyOfPropertyChange(() => SelectionBackgroundBrush);
            NotifyOfPropertyChange(() => SelectionForegroundBrush);
            NotifyOfPropertyChange(() => HoverBackgroundBrush);
            NotifyOfPropertyChange(() => HoverForegroundBrush);
            NotifyOfPropertyChange(() => HoverSelectionBackgroundBrush);
            NotifyOfPropertyChange(() => HoverSelectionForegroundBrush);
            NotifyOfPropertyChange(() => ForegroundBrush);
            NotifyOfPropertyChange(() => FadedForegroundBrush);
            NotifyOfPropertyChange(() => SearchBackgroundBrush);
            NotifyOfPropertyChange(() => SearchForegroundBrush);
            NotifyOfPropertyChange(() => FadedSearchForegroundBrush);
            NotifyOfPropertyChange(() => SeparatorBrush);
            NotifyOfPropertyChange(() => ButtonBackgroundBrush);
            NotifyOfPropertyChange(() => ButtonForegroundBrush);
            NotifyOfPropertyChange(() => ControlsButtonHoverBrush);
            NotifyOfPropertyChange(() => SolidContentBackgroundBrush);
            NotifyOfPropertyChange(() => FadedSelectionBackgroundBrush);
            NotifyOfPropertyChange(() => SearchHoverBackgroundBrush);
        }

        /// <summary>Gets the box select border brush.</summary>
        public Brush BoxSelectBorderBrush
        {
            // Each getter builds a new brush on every read. A binding that re-reads after
            // NotifyColors therefore gets a fresh brush with the current static color, and no
            // brush instance is shared between readers.
            get { return new SolidColorBrush(boxSelectBorderColor); }
        }

        /// <summary>Gets the focused button border brush.</summary>
        public Brush FocusedButtonBorderBrush
        {
            get { return new SolidColorBrush(focusedButtonBorderColor); }
        }

        /// <summary>Gets the button border brush.</summary>
        public Brush ButtonBorderBrush
        {
            get { return new SolidColorBrush(buttonBorderColor); }
        }

        /// <summary>Gets the hover button background brush.</summary>
        public Brush HoverButtonBackgroundBrush
        {
            get { return new SolidColorBrush(hoverButtonBackgroundColor); }
        }

        /// <summary>Gets the hover button foreground brush.</summary>
        public Brush HoverButtonForegroundBrush
        {
            get { return new SolidColorBrush(hoverButtonForegroundColor); }
        }

        /// <summary>Gets the hover button border brush.</summary>
        public Brush HoverButtonBorderBrush
        {
            get { return new SolidColorBrush(hoverButtonBorderColor); }
        }

        /// <summary>Gets the disabled button background brush.</summary>
        public Brush DisabledButtonBackgroundBrush
        {
            get { return new SolidColorBrush(disabledButtonBackgroundColor); }
        }

        /// <summary>Gets the disabled button foreground brush.</summary>
        public Brush DisabledButtonForegroundBrush
        {
            get { return new SolidColorBrush(disabledButtonForegroundColor); }
        }

        /// <summary>Gets the disabled button border brush.</summary>
        public Brush DisabledButtonBorderBrush
        {
            get { return new SolidColorBrush(disabledButtonBorderColor); }
        }

        /// <summary>Gets the side bar background brush.</summary>
        public Brush SideBarBackgroundBrush
        {
            get { return new SolidColorBrush(sideBarBackgroundColor); }
        }

        /// <summary>Gets the controls background brush.</summary>
        public Brush ControlsBackgroundBrush
        {
            // The dark background setting, unscaled, backs the controls area.
            get { return new SolidColorBrush(controlsBackgroundColor); }
        }

        /// <summary>Gets the content background brush.</summary>
        public Brush ContentBackgroundBrush
        {
            get { return new SolidColorBrush(contentBackgroundColor); }
        }

        /// <summary>Gets the content alternate background brush.</summary>
        public Brush ContentAlternateBackgroundBrush
        {
            get { return new SolidColorBrush(contentAlternateBackgroundColor); }
        }

        /// <summary>Gets the selection background brush.</summary>
        public Brush SelectionBackgroundBrush
        {
            get { return new SolidColorBrush(selectionBackgroundColor); }
        }

        /// <summary>Gets the selection foreground brush.</summary>
        public Brush SelectionForegroundBrush
        {
            get { return new SolidColorBrush(selectionForegroundColor); }
        }

        /// <summary>Gets the hover background brush.</summary>
        public Brush HoverBackgroundBrush
        {
            get { return new SolidColorBrush(hoverBackgroundColor); }
        }

        /// <summary>Gets the hover foreground brush.</summary>
        public Brush HoverForegroundBrush
        {
            get { return new SolidColorBrush(hoverForegroundColor); }
        }

        /// <summary>Gets the hover selection background brush.</summary>
        public Brush HoverSelectionBackgroundBrush
        {
            // This returns the brightened selection color computed with the 1.5 factor in
            // InitializeColors.
            get { return new SolidColorBrush(hoverSelectionBackgroundColor); }
        }

        /// <summary>Gets the hover selection foreground brush.</summary>
        public Brush HoverSelectionForegroundBrush
        {
            get { return new SolidColorBrush(hoverSelectionForegroundColor); }
        }

        /// <summary>Gets the foreground brush.</summary>
        public Brush ForegroundBrush
        {
            get { return new SolidColorBrush(foregroundColor); }
        }

        /// <summary>Gets the faded foreground brush.</summary>
        public Brush FadedForegroundBrush
        {
            get { return new SolidColorBrush(fadedForegroundColor); }
        }

        /// <summary>Gets the search background brush.</summary>
        public Brush SearchBackgroundBrush
        {
            get { return new SolidColorBrush(searchBackgroundColor); }
        }

        /// <summary>Gets the search foreground brush.</summary>
        public Brush SearchForegroundBrush
        {
            get { return new SolidColorBrush(searchForegroundColor); }
        }

        /// <summary>Gets the faded search foreground brush.</summary>
        public Brush FadedSearchForegroundBrush
        {
            get { return new SolidColorBrush(fadedSearchForegroundColor); }
        }

        /// <summary>Gets the separator brush.</summary>
        public Brush SeparatorBrush
        {
            get { return new SolidColorBrush(separatorColor); }
        }

        /// <summary>Gets the button background brush.</summary>
        public Brush ButtonBackgroundBrush
        {
            get { return new SolidColorBrush(buttonBackgroundColor); }
        }

        /// <summary>Gets the button foreground brush.</summary>
        public Brush ButtonForegroundBrush
        {
            get { return new SolidColorBrush(buttonForegroundColor); }
        }

        /// <summary>Gets the controls button hover brush.</summary>
        public Brush ControlsButtonHoverBrush
        {
            // This returns the color built with the factor of 20, the strongest scaling in this
            // class.
            get { return new SolidColorBrush(controlsButtonHoverColor); }
        }

        /// <summary>Gets the solid content background brush.</summary>
        public Brush SolidContentBackgroundBrush
        {
            get { return new SolidColorBrush(solidContentBackgroundColor); }
        }

        /// <summary>Gets the faded selection background brush.</summary>
        public Brush FadedSelectionBackgroundBrush
        {
            // This is the only brush whose alpha comes straight from a setting rather than from a
            // fixed number or the source color.
            get { return new SolidColorBrush(fadedSelectionBackgroundColor); }
        }

        /// <summary>Gets the search hover background brush.</summary>
        public Brush SearchHoverBackgroundBrush
        {
            get { return new SolidColorBrush(searchHoverBackgroundColor); }
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>The view.</value>
        public ContentControl View { get; set; }

        /// <summary>
        /// Attaches the view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="context">The context.</param>
        public virtual void AttachView(object view, object context = null)
        {
            // The cast throws InvalidCastException if the view is not a ContentControl. The
            // context is ignored, so each view model holds a single view whatever the context.
            View = (ContentControl)view;
            // Copying the delegate to a local means that a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            var handler = ViewAttached;
            if (handler != null)
            {
                // The event arguments are created with no values, so handlers reach the new view
                // through the sender's View property.
                handler(this, new ViewAttachedEventArgs());
            }
        }

        /// <summary>
        /// Gets the view for the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public virtual object GetView(object context = null)
        {
            // This returns whatever AttachView last stored, for any context. It is null before a
            // view is attached and after Dispose.
            return View;
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        /// <param name="disposing">true if disposing. false otherwise.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call to Dispose returns here without doing anything.
            if (disposed)
            {
                return;
            }

            // With disposing false nothing happens and disposed stays false, so a later call to
            // Dispose() still runs the cleanup.
            if (disposing)
            {
                disposed = true;

                // CleanupView is handed to Threading.Invoke at Input priority only when a view has
                // been attached.
                if (View != null)
                {
                    // give images etc. a chance to cleanup after them selves
                    Threading.Invoke(new Action(CleanupView), DispatcherPriority.Input);
                }

                // Clearing the reference makes GetView return null from here on.
                View = null;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // This always passes true, the only path that marks the instance disposed and releases
            // its view.
            Dispose(true);
        }

        private void CleanupView()
        {
            // GetVisuals walks the logical tree, not the visual tree, and leaves out View itself.
            // Only elements that sit in the view's logical tree are reached.
            foreach (var d in GetVisuals(View))
            {
                // An Image is handled only by clearing its source and is never disposed, even if
                // it would also match IDisposable.
                var image = d as Image;
                if (image != null)
                {
                    // Setting Source to null drops the image's reference to its ImageSource.
                    image.Source = null;
                }
                else
                {
                    // Any other element that implements IDisposable is disposed in place while the
                    // enumeration continues.
                    var d2 = d as IDisposable;
                    if (d2 != null)
                    {
                        d2.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the visual children.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            // A null root yields an empty sequence instead of reaching VisualTreeHelper.
            if (depObj == null) yield break;

            // The child count is read again on each pass of the loop.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // A match is yielded before anything below it, so results come in depth-first
                // preorder. A T nested inside another T yields both.
                if (child is T t)
                {
                    yield return t;
                }

                // The search continues beneath every child, matching or not, through
                // ChildViewModelBase.FindVisualChildren.
                foreach (var childOfChild in ChildViewModelBase.FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Gets the visuals.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisuals(DependencyObject root)
        {
            // LogicalTreeHelper.GetChildren can also return plain content such as strings. OfType
            // drops those, and with them anything that would sit below them.
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                // Each child comes before its descendants and the root is left out: a root with
                // children A, which holds A1, and B yields A, A1, B.
                yield return child;

                // Every level of nesting adds another iterator, so each item from a deep tree
                // passes through one iterator per level.
                foreach (var visual in GetVisuals(child))
                {
                    yield return visual;
                }
            }
        }

        /// <summary>
        /// Enumerates the visual tree.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns></returns>
        public static IEnumerable<DependencyObject> EnumerateVisualTree(DependencyObject root)
        {
            // Unlike GetVisuals, this follows the visual tree, which also includes elements that
            // templates create.
            var count = VisualTreeHelper.GetChildrenCount(root);

            // A leaf yields nothing. The loop below would give the same result for a count of
            // zero.
            if (count == 0)
            {
                yield break;
            }

            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);

                // Order is depth-first preorder with the root left out, as in GetVisuals, but over
                // visual children.
                yield return child;

                foreach (var visual in EnumerateVisualTree(child))
                {
                    yield return visual;
                }
            }
        }
    }
}
