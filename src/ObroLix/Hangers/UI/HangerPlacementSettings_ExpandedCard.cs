/*
 * Code-behind for an expanded card that edits a HangerPlacementRule's list of HangerNamePart
 * entries, which each handler reaches through a control's DataContext. Buttons append a part or
 * remove the selected one. Focus handlers on a part's editors set that part's IsSelected flag, and
 * the delete handler uses that flag to find what to remove. Dragging a part's reorder text block
 * starts a move that carries the part, and dropping it on another list item moves it within the
 * rule's collection. After each delete or drop, Order is renumbered 1..n so it stays contiguous.
 */
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Interaction logic for HangerPlacementSettings_ExpandedCard.xaml
    /// </summary>
    public partial class HangerPlacementSettings_ExpandedCard : UserControl
    {
        /// <summary>
        /// Embedded bitmap exposed as an ImageSource; the cut-settings property below does the same
        /// with another resource.
        /// </summary>
        public ImageSource HangerPlacement_RackSettingsImage
        {
            get
            {
                return EvteRex.Extensions.EmbeddedResource.HangerPlacement_RackSettings.BitmapImage;
            }
        }

        public ImageSource HangerPlacement_CutSettingsImage
        {
            get
            {
                return EvteRex.Extensions.EmbeddedResource.HangerPlacement_CutSettings.BitmapImage;
            }
        }

        public HangerPlacementSettings_ExpandedCard()
        {
            InitializeComponent();
        }

        private void btn_AddHangerNamePart_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var hangerPlacementCard = button?.DataContext as HangerPlacementRule;
            if (hangerPlacementCard is null) return;

            var hangerNamePart = new HangerNamePart();
            // Numbering from Count assumes the existing Orders run 1..n: with three parts the new
            // one gets Order 4 and is appended last.
            hangerNamePart.Order = hangerPlacementCard.HangerNameParts.Count() + 1;
            hangerPlacementCard.HangerNameParts.Add(hangerNamePart);
        }

        private void btn_DeleteHangerNamePart_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var hangerPlacementCard = button?.DataContext as HangerPlacementRule;
            if (hangerPlacementCard is null) return;

            // Only the first part flagged IsSelected is deleted; nothing happens if no part is
            // flagged.
            var selectedPart = hangerPlacementCard.HangerNameParts.Where(x => x.IsSelected).FirstOrDefault();
            if (selectedPart is null) return;

            hangerPlacementCard.HangerNameParts.Remove(selectedPart);

            // Renumbers by previous Order and closes the gap: Orders 1,2,3 with 2 deleted become
            // 1,2.
            var reorder = 1;
            foreach (var item in hangerPlacementCard.HangerNameParts.OrderBy(x => x.Order))
            {
                item.Order = reorder;
                reorder++;
            }
        }

        private void tglBtn_TextEntry_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = sender as ToggleButton;

            setHangerPartFocus(control);
        }

        private void textBox_Delimiter_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = sender as TextBox;

            setHangerPartFocus(control);
        }

        private void textBox_HangerNameValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = sender as TextBox;

            setHangerPartFocus(control);
        }

        private void comboBox_HangerNameValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = sender as ComboBox;

            setHangerPartFocus(control);
        }

        /// <summary>
        /// Sets the flag on this part but does not clear it on any other part here.
        /// </summary>
        private void setHangerPartFocus(Control control)
        {
            var hangerPart = control?.DataContext as HangerNamePart;
            if (hangerPart is null) return;

            hangerPart.IsSelected = true;
        }

        private void textBlock_HangerNameReorder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var textBlock = sender as TextBlock;
            var item = sender is TextBlock ? textBlock.FindParent<ListBoxItem>() : null;

            if (!(item is null) && e.LeftButton == MouseButtonState.Pressed)
            {
                // DoDragDrop blocks until the drop finishes; the payload is the part itself, which
                // ListBoxItem_Drop reads back by its type.
                DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Move);
                item.IsSelected = true;
            }
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            var listBoxItem = sender as ListBoxItem;
            var listBox = listBoxItem is null ? null : listBoxItem.FindParent<ListBox>();
            var hangerPlacementCard = listBox?.DataContext as HangerPlacementRule;
            if (hangerPlacementCard is null) return;

            var sourceItem = listBoxItem.DataContext as HangerNamePart;
            var targetItem = e.Data.GetData(typeof(HangerNamePart)) as HangerNamePart;

            // Despite the names, sourceIndex is the dragged part's position and targetIndex is the
            // position of the item it was dropped on.
            var sourceIndex = listBox.Items.IndexOf(targetItem);
            var targetIndex = listBox.Items.IndexOf(sourceItem);
            if (sourceIndex < 0 || targetIndex < 0) return;

            // Moving down: inserting after the target first leaves the earlier source index valid,
            // so [A,B,C,D] with A dropped on C becomes [A,B,C,A,D], then [B,C,A,D].
            if (sourceIndex < targetIndex)
            {
                hangerPlacementCard.HangerNameParts.Insert(targetIndex + 1, targetItem);
                hangerPlacementCard.HangerNameParts.RemoveAt(sourceIndex);
            }
            else
            {
                // Moving up or onto itself, the insert shifts the original one place right, hence
                // sourceIndex + 1: D dropped on B gives [A,D,B,C,D], then [A,D,B,C].
                var remIndex = sourceIndex + 1;
                if (hangerPlacementCard.HangerNameParts.Count + 1 > remIndex)
                {
                    hangerPlacementCard.HangerNameParts.Insert(targetIndex, targetItem);
                    hangerPlacementCard.HangerNameParts.RemoveAt(remIndex);
                }
            }

            // Renumbers in displayed list order, so Order matches the new positions.
            var reorder = 1;
            foreach (var item in listBox.Items)
            {
                var orderedItem = (HangerNamePart)item;

                orderedItem.Order = reorder;
                reorder++;
            }
        }
    }
}
