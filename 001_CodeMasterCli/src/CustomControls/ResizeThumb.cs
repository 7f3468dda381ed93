/*
 * Reacts to drag steps of a thumb whose DataContext is the Control being resized, and acts only
 * when the thumb is right-aligned. It works out the width the control would have after the step,
 * capped by MinWidth, and marks the drag event handled once that width reaches MinWidth. Any
 * exception is logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CodeMasterCli.Utils;

namespace CodeMasterCli.CustomControls
{
    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                Control designerItem = this.DataContext as Control;
                if (designerItem != null)
                {
                    double deltaHorizontal, widthNew;
                    switch (base.HorizontalAlignment)
                    {
                        case HorizontalAlignment.Right:
                            // Example: ActualWidth 200, MinWidth 50 and a drag of -160 give
                            // min(160, 150) = 150, so widthNew is 50 and the event is handled.
                            deltaHorizontal = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                            widthNew = designerItem.ActualWidth - deltaHorizontal;
                            if (widthNew <= designerItem.MinWidth)
                            {
                                e.Handled = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
