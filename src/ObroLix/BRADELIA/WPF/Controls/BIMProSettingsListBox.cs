/*
 * Builds a rules list in code, with a top bar (Add, Delete and search), the list itself with one
 * check box per rule, and a card area docked below. Highlighting a row swaps the card that is
 * shown, typing filters the items' default collection view, and clicking a check box raises
 * SelectedRulesChanged with that rule. Delete raises PreviewDeletion with the highlighted rules
 * before it removes them from ItemsSource, which must be an IList. On Loaded, the operator
 * (SettingsOperator, else what FindSettingsOperatorParent returns) supplies SettingsItemsSource
 * when nothing is bound, and a window operator decides whether Add/Delete and search are visible.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BradeLia.UI.Extensions;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// The list of rules of a settings window: each rule with a check box (IsSelected: the rule
    /// runs) and its name, filtered by a search box, with Add (through the operator, the window
    /// or object that owns the rules) and Delete (announced by PreviewDeletion first; setting
    /// Handled keeps the rules). The card of the highlighted rule is shown below the list: the
    /// expanded card when the rule has one, else the collapsed card.
    /// </summary>
    public class BIMProSettingsListBox : UserControl
    {
        public class SelectedRulesChangedEventArgs : RoutedEventArgs
        {
            public IBIMProSettingsRuleBase Rule { get; }

            public SelectedRulesChangedEventArgs(RoutedEvent routedEvent, IBIMProSettingsRuleBase rule) : base(routedEvent)
            {
                Rule = rule;
            }
        }

        /// <summary>
        /// The new value goes straight to the inner list box. The filter reads the list box's
        /// ItemsSource and Delete reads this property, so both must hold the same collection.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(BIMProSettingsListBox), new PropertyMetadata(null, (d, e) => ((BIMProSettingsListBox)d)._listBox.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty SettingsOperatorProperty =
            DependencyProperty.Register("SettingsOperator", typeof(IBIMProSettingsListBoxOperator), typeof(BIMProSettingsListBox));

        public static readonly RoutedEvent SelectedRulesChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedRulesChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectedRulesChangedEventArgs>), typeof(BIMProSettingsListBox));

        public static readonly RoutedEvent PreviewDeletionEvent =
            EventManager.RegisterRoutedEvent("PreviewDeletion", RoutingStrategy.Bubble, typeof(EventHandler<PreviewRulesDeletedEventArgs>), typeof(BIMProSettingsListBox));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary> Who adds the rules; the nearest operator among the parents when not set. </summary>
        public IBIMProSettingsListBoxOperator SettingsOperator { get => (IBIMProSettingsListBoxOperator)GetValue(SettingsOperatorProperty); set => SetValue(SettingsOperatorProperty, value); }

        public event EventHandler<SelectedRulesChangedEventArgs> SelectedRulesChanged { add => AddHandler(SelectedRulesChangedEvent, value); remove => RemoveHandler(SelectedRulesChangedEvent, value); }

        public event EventHandler<PreviewRulesDeletedEventArgs> PreviewDeletion { add => AddHandler(PreviewDeletionEvent, value); remove => RemoveHandler(PreviewDeletionEvent, value); }

        /// <summary>
        /// Extended lets Shift and Ctrl highlight several rules, so one Delete can remove many.
        /// Highlighting is separate from the check box, which sets IsSelected.
        /// </summary>
        private readonly ListBox _listBox = new ListBox { SelectionMode = SelectionMode.Extended };
        private readonly TextBox _search = new TextBox();
        private readonly ContentControl _card = new ContentControl();

        public BIMProSettingsListBox()
        {
            var check = new FrameworkElementFactory(typeof(CheckBox));
            // TwoWay, so ticking the box writes IsSelected back to the rule.
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IBIMProSettingsRuleBase.IsSelected)) { Mode = BindingMode.TwoWay });
            check.SetBinding(ContentProperty, new Binding(nameof(IBIMProSettingsRuleBase.RuleName)));
            // The rule is taken from the clicked box's DataContext. It is null when the item is
            // not an IBIMProSettingsRuleBase, and the event is still raised.
            check.AddHandler(System.Windows.Controls.Primitives.ToggleButton.ClickEvent, new RoutedEventHandler((s, e) =>
                RaiseEvent(new SelectedRulesChangedEventArgs(SelectedRulesChangedEvent, (s as FrameworkElement)?.DataContext as IBIMProSettingsRuleBase))));
            _listBox.ItemTemplate = new DataTemplate { VisualTree = check };
            // SelectedItem is the first highlighted item. With nothing highlighted, showCard gets
            // null and clears the card area.
            _listBox.SelectionChanged += (s, e) => showCard(_listBox.SelectedItem);
            _search.TextChanged += (s, e) => filter();

            var add = new Button { Content = "Add", MinWidth = 60 };
            add.Click += (s, e) => (SettingsOperator ?? this.FindSettingsOperatorParent())?.AddSettingsItem();
            var delete = new Button { Content = "Delete", MinWidth = 60, Margin = new Thickness(5, 0, 5, 0) };
            delete.Click += (s, e) => deleteSelected();
            var bar = new DockPanel { Margin = new Thickness(0, 0, 0, 5) };
            DockPanel.SetDock(add, Dock.Left);
            DockPanel.SetDock(delete, Dock.Left);
            bar.Children.Add(add);
            bar.Children.Add(delete);
            bar.Children.Add(_search);

            // A DockPanel's last child fills the space that is left, so the list is added after
            // the bar and the card to take the middle.
            var panel = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            DockPanel.SetDock(_card, Dock.Bottom);
            panel.Children.Add(bar);
            panel.Children.Add(_card);
            panel.Children.Add(_listBox);
            Content = panel;

            Loaded += (s, e) =>
            {
                // Without an ItemsSource the list shows the operator's SettingsItemsSource.
                object op = SettingsOperator ?? this.FindSettingsOperatorParent();
                // ItemsSource is filled only when nothing was bound, so a later Loaded does not
                // replace it. The property is read by name through reflection, so any operator
                // type works. A missing property or a non-enumerable value leaves it null.
                if (ItemsSource == null && op != null)
                    ItemsSource = op.GetType().GetProperty("SettingsItemsSource")?.GetValue(op) as IEnumerable;
                if (op is IBIMProSettingsWindowOperator windowOperator)
                {
                    add.Visibility = delete.Visibility = windowOperator.AddRemoveEnabled ? Visibility.Visible : Visibility.Collapsed;
                    _search.Visibility = windowOperator.SearchEnabled ? Visibility.Visible : Visibility.Collapsed;
                }
            };
        }

        private void showCard(object item)
        {
            // An expandable rule always uses its expanded card, with no fallback to the collapsed
            // one when that card is null. Other rules use the collapsed card, and non-rules give
            // null. The card binds to the rule through DataContext.
            var card = item is IBIMProSettingsRuleExpandable expandable ? expandable.GetExpandedCard()
                : (item as IBIMProSettingsRule)?.GetCollapsedCard();
            if (card != null)
                card.DataContext = item;
            _card.Content = card;
        }

        private void filter()
        {
            // Empty or whitespace-only text removes the filter. Otherwise "pipe" keeps "Pipe
            // Hangers", since case is ignored. Non-rules and rules without a name drop out,
            // because null >= 0 is false.
            string text = _search.Text?.Trim() ?? string.Empty;
            ICollectionView view = CollectionViewSource.GetDefaultView(_listBox.ItemsSource);
            if (view != null)
                view.Filter = text.Length == 0 ? null : new Predicate<object>(x => (x as IBIMProSettingsRuleBase)?.RuleName?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void deleteSelected()
        {
            // Copied first, since removing items from ItemsSource changes SelectedItems while the
            // loop runs.
            var rules = _listBox.SelectedItems.Cast<object>().ToList();
            // With nothing highlighted, or with an ItemsSource that is not an IList, nothing is
            // removed and no event is raised.
            if (rules.Count == 0 || !(ItemsSource is IList list))
                return;
            var preview = new PreviewRulesDeletedEventArgs(PreviewDeletionEvent, rules);
            RaiseEvent(preview);
            // A handler that sets Handled cancels the delete, and every rule stays.
            if (preview.Handled)
                return;
            foreach (object rule in rules)
                list.Remove(rule);
        }
    }
}
