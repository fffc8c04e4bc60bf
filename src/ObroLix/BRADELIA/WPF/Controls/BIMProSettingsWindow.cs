/*
 * Provides an abstract base window for editing a list of settings rules, and the event arguments
 * that carry rules about to be deleted. A derived window supplies the rules collection and can
 * override sizing, captions and button visibility. When the window initializes, it applies those
 * values and hosts a content control that gets this window as its operator. The content control's
 * buttons set the Save and Run flags and then close the window. GetNextAvailableName builds a
 * unique rule name by comparing the existing names with their trailing numbers removed.
 */
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Carries the rules a preview deletion event refers to, so handlers can inspect them before
    /// they are removed.
    /// </summary>
    public class PreviewRulesDeletedEventArgs : RoutedEventArgs
    {
        public IEnumerable<object> RulesToBeDeleted { get; }

        public PreviewRulesDeletedEventArgs(RoutedEvent routedEvent, IEnumerable<object> rulesToBeDeleted) : base(routedEvent)
        {
            RulesToBeDeleted = rulesToBeDeleted;
        }
    }

    /// <summary>
    /// T must be a reference type implementing IBIMProSettingsRuleBase, so the same items can be
    /// shown through the base-typed collection.
    /// </summary>
    public abstract class BIMProSettingsWindow<T> : BIMProWindow, IBIMProSettingsWindowOperator, IBIMProSettingsListBoxOperator where T : class, IBIMProSettingsRuleBase
    {
        public virtual bool AddRemoveEnabled { get; } = true;

        public virtual bool SearchEnabled { get; } = true;

        public abstract void AddSettingsItem();

        public virtual void DuplicateSettingsItem()
        {

        }

        public abstract ObservableCollectionWithBase<T, IBIMProSettingsRuleBase> SettingsItemsSource { get; }

        public virtual string SaveAndRunButtonText { get; } = "Save and Run";

        /// <summary>
        /// Zero here means no size has been chosen; OnInitialized then falls back to 800 wide by
        /// 450 high.
        /// </summary>
        public virtual double Height { get; } = 0;
        public virtual double Width { get; } = 0;
        public virtual string Title { get; }
        public virtual bool DragDropEnabled { get; }

        public virtual Visibility CancelVisibility { get; } = Visibility.Visible;
        public virtual Visibility SaveAndCloseVisibility { get; } = Visibility.Visible;
        public virtual Visibility SaveAndRunVisibility { get; } = Visibility.Visible;
        public virtual Visibility DuplicateRuleContextMenuItemVisibility { get; set; } = Visibility.Visible;

        /// <summary>
        /// Save and Run start false and are set only by the content control's buttons just before
        /// Close, so whoever opened the window reads them after it closes.
        /// </summary>
        public bool Save { get; set; } = false;

        public bool Run { get; set; } = false;

        public BIMProSettingsWindow()
        {

        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.Name = "BIMProSettingsWindow";
            SetValue(TitleProperty, Title ?? "");

            // Title, Height and Width are redeclared here and hide the Window members, so the real
            // window values are written through the dependency properties with SetValue.
            SetValue(WidthProperty, Width == 0d ? 800d : Width);
            SetValue(HeightProperty, Height == 0d ? 450 : Height);

            // The content control binds to the base-typed view of SettingsItemsSource, so it must
            // already exist when OnInitialized runs.
            Content = new BIMProSettingsWindowContentControl(this, SettingsItemsSource.BaseCollection);
        }

        /// <summary>
        /// For example, with "Rule" and "Rule 3" present, "Rule 5" trims to "Rule", matches both,
        /// takes the highest number 3 and yields "Rule 4"; with only "Rule" present it yields "Rule
        /// 2". When nothing matches, nameBase is returned untouched, trailing number included.
        /// </summary>
        public string GetNextAvailableName(string nameBase)
        {
            var trimmedRuleName = getTrimmedName(nameBase);
            if (SettingsItemsSource.Any(x => containsBaseName(x.RuleName, trimmedRuleName)))
            {
                var lastUsedNumber = getLastUsedNumber(trimmedRuleName);
                if (lastUsedNumber == 0)
                {
                    return trimmedRuleName + " 2";
                }
                return $"{trimmedRuleName} { lastUsedNumber + 1}";
            }
            return nameBase;
        }

        private bool containsBaseName(string name, string trimmedName)
        {
            var trimmedRuleName = getTrimmedName(name);
            // Upper-casing both sides makes "rule 2" and "Rule" the same base name.
            return trimmedRuleName.ToUpper() == trimmedName.ToUpper();
        }

        private string getTrimmedName(string ruleName)
        {
            var trimmedName = ruleName.TrimEnd();
            // Collects the run of trailing digits, e.g. "Rule 12" gives "12" and "Rule" gives an
            // empty string.
            var lastNumberString = string.Concat(trimmedName.ToArray().Reverse().TakeWhile(char.IsNumber).Reverse());
            if (!string.IsNullOrEmpty(lastNumberString))
            {
                // Trimming those digit characters and then spaces turns "Rule 12" and "Rule12"
                // into "Rule".
                return trimmedName.TrimEnd(lastNumberString.ToCharArray()).TrimEnd();
            }

            return trimmedName;
        }

        private int getLastUsedNumber(string trimmedName)
        {
            // Max has at least one element here because the caller has already checked that some
            // name matches; a matching name without digits counts as 0.
            return SettingsItemsSource
                .Where(x => containsBaseName(x.RuleName, trimmedName))
                .Select(x => getTrailingNumber(x.RuleName))
                .Max();
        }

        private int getTrailingNumber(string ruleName)
        {
            var lastNumberString = string.Concat(ruleName.TrimEnd().ToArray().Reverse().TakeWhile(char.IsNumber).Reverse());
            if (!string.IsNullOrEmpty(lastNumberString))
            {
                return Convert.ToInt32(lastNumberString);
            }

            return 0;
        }

        void IBIMProSettingsWindowOperator.Close()
        {
            this.Close();
        }
    }
}
