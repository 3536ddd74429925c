// A small working replacement for Dragablz.TabablzControl: a WPF TabControl whose headers sit in a
// DragablzItemsControl (template part PART_HeaderItemsControl) followed by an add button
// (DefaultAddButton, which adds an item made by NewItemFactory). Every tab's content stays alive in
// one holder panel and only the selected one is shown, so hosted browser windows are not rebuilt
// on each switch. IsEmpty/IsEmptyChanged tell when the last tab has gone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dragablz
{
    [TemplatePart(Name = HeaderItemsControlPartName, Type = typeof(DragablzItemsControl))]
    [TemplatePart(Name = AddButtonPartName, Type = typeof(Button))]
    [TemplatePart(Name = ItemsHolderPartName, Type = typeof(Panel))]
    public class TabablzControl : TabControl
    {
        private const string HeaderItemsControlPartName = "PART_HeaderItemsControl";
        private const string AddButtonPartName = "DefaultAddButton";
        private const string ItemsHolderPartName = "PART_ItemsHolder";

        private static readonly List<WeakReference<TabablzControl>> LoadedInstances = new List<WeakReference<TabablzControl>>();

        private DragablzItemsControl _dragablzItemsControl;
        private Button _defaultAddButton;
        private Panel _itemsHolder;
        private readonly Dictionary<object, ContentPresenter> _contentPresenters = new Dictionary<object, ContentPresenter>();

        static TabablzControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabablzControl), new FrameworkPropertyMetadata(typeof(TabablzControl)));
        }

        public TabablzControl()
        {
            Loaded += (s, e) =>
            {
                lock (LoadedInstances)
                {
                    LoadedInstances.RemoveAll(w => !w.TryGetTarget(out TabablzControl c) || c == this);
                    LoadedInstances.Add(new WeakReference<TabablzControl>(this));
                }
            };
            Unloaded += (s, e) =>
            {
                lock (LoadedInstances)
                {
                    LoadedInstances.RemoveAll(w => !w.TryGetTarget(out TabablzControl c) || c == this);
                }
            };
        }

        /// <summary>
        /// Makes the item that the add button adds.
        /// </summary>
        public Func<object> NewItemFactory { get; set; }

        private static readonly DependencyPropertyKey IsEmptyPropertyKey = DependencyProperty.RegisterReadOnly(
            "IsEmpty", typeof(bool), typeof(TabablzControl), new PropertyMetadata(true, OnIsEmptyChanged));

        public static readonly DependencyProperty IsEmptyProperty = IsEmptyPropertyKey.DependencyProperty;

        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            private set { SetValue(IsEmptyPropertyKey, value); }
        }

        public static readonly RoutedEvent IsEmptyChangedEvent = EventManager.RegisterRoutedEvent(
            "IsEmptyChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(TabablzControl));

        public event RoutedPropertyChangedEventHandler<bool> IsEmptyChanged
        {
            add { AddHandler(IsEmptyChangedEvent, value); }
            remove { RemoveHandler(IsEmptyChangedEvent, value); }
        }

        private static void OnIsEmptyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabablzControl control = (TabablzControl)d;
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue) { RoutedEvent = IsEmptyChangedEvent });
        }

        /// <summary>
        /// Selects the item in whichever loaded TabablzControl holds it.
        /// </summary>
        public static void SelectItem(object item)
        {
            List<TabablzControl> controls = new List<TabablzControl>();
            lock (LoadedInstances)
            {
                foreach (WeakReference<TabablzControl> reference in LoadedInstances)
                {
                    if (reference.TryGetTarget(out TabablzControl control))
                    {
                        controls.Add(control);
                    }
                }
            }
            TabablzControl owner = controls.FirstOrDefault(c => c.Items.Contains(item));
            if (owner != null)
            {
                owner.SelectedItem = item;
            }
        }

        /// <summary>
        /// Removes the item from the bound source collection (or from Items when nothing is bound).
        /// </summary>
        public void RemoveFromSource(object item)
        {
            IList source = ItemsSource as IList;
            if (source != null)
            {
                source.Remove(item);
            }
            else if (ItemsSource == null)
            {
                Items.Remove(item);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_defaultAddButton != null)
            {
                _defaultAddButton.Click -= DefaultAddButton_Click;
            }
            _dragablzItemsControl = GetTemplateChild(HeaderItemsControlPartName) as DragablzItemsControl;
            if (_dragablzItemsControl != null)
            {
                _dragablzItemsControl.ItemsSource = ItemsSource ?? Items;
            }
            _defaultAddButton = GetTemplateChild(AddButtonPartName) as Button;
            if (_defaultAddButton != null)
            {
                _defaultAddButton.Click += DefaultAddButton_Click;
            }
            _itemsHolder?.Children.Clear();
            _contentPresenters.Clear();
            _itemsHolder = GetTemplateChild(ItemsHolderPartName) as Panel;
            SyncContentPresenters();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            if (_dragablzItemsControl != null)
            {
                _dragablzItemsControl.ItemsSource = newValue ?? Items;
            }
        }

        private void DefaultAddButton_Click(object sender, RoutedEventArgs e)
        {
            object item = NewItemFactory?.Invoke();
            if (item == null)
            {
                return;
            }
            IList source = ItemsSource as IList;
            if (source != null)
            {
                source.Add(item);
            }
            else if (ItemsSource == null)
            {
                Items.Add(item);
            }
            SelectedItem = item;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    if (SelectedItem == null || (item as HeaderedItemViewModel)?.IsSelected == true)
                    {
                        SelectedItem = item;
                    }
                }
            }
            else if (SelectedIndex < 0 && Items.Count > 0)
            {
                // The selected tab went away: its right-hand neighbour (or the last tab) is shown.
                SelectedIndex = Math.Min(Math.Max(e.OldStartingIndex, 0), Items.Count - 1);
            }
            SyncContentPresenters();
            IsEmpty = Items.Count == 0;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (HeaderedItemViewModel model in e.RemovedItems.OfType<HeaderedItemViewModel>())
            {
                if (model != SelectedItem)
                {
                    model.IsSelected = false;
                }
            }
            HeaderedItemViewModel selected = SelectedItem as HeaderedItemViewModel;
            if (selected != null)
            {
                selected.IsSelected = true;
            }
            if (_dragablzItemsControl != null)
            {
                foreach (object item in Items)
                {
                    DragablzItem container = _dragablzItemsControl.ItemContainerGenerator.ContainerFromItem(item) as DragablzItem;
                    if (container != null)
                    {
                        container.IsSelected = item == SelectedItem;
                    }
                }
            }
            UpdateContentVisibility();
        }

        /// <summary>
        /// One presenter per item in the holder panel: new items get one, removed items lose theirs.
        /// </summary>
        private void SyncContentPresenters()
        {
            if (_itemsHolder == null)
            {
                return;
            }
            List<object> items = Items.Cast<object>().ToList();
            foreach (object gone in _contentPresenters.Keys.Where(k => !items.Contains(k)).ToList())
            {
                ContentPresenter presenter = _contentPresenters[gone];
                BindingOperations.ClearBinding(presenter, ContentPresenter.ContentProperty);
                presenter.Content = null;
                _itemsHolder.Children.Remove(presenter);
                _contentPresenters.Remove(gone);
            }
            foreach (object item in items)
            {
                if (_contentPresenters.ContainsKey(item))
                {
                    continue;
                }
                ContentPresenter presenter = new ContentPresenter();
                if (item is HeaderedItemViewModel)
                {
                    presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(HeaderedItemViewModel.Content)) { Source = item });
                }
                else
                {
                    presenter.Content = item;
                }
                _contentPresenters.Add(item, presenter);
                _itemsHolder.Children.Add(presenter);
            }
            UpdateContentVisibility();
        }

        private void UpdateContentVisibility()
        {
            foreach (KeyValuePair<object, ContentPresenter> pair in _contentPresenters)
            {
                pair.Value.Visibility = pair.Key == SelectedItem ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
