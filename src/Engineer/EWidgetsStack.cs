/*
 * Tracks open widgets as a last-in-first-out stack that holds at most one entry per appId.
 * AddWidget pushes only appIds not yet present. CloseWidget removes only the top widget, detaches
 * its visual from the engine's root grid, and makes the next widget current and visible in the
 * manager. Membership is tested in two ways: isWidgetInStack compares appId, while isWidgetInTop
 * and ContainWidget compare references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage;
using Windows.UI.Xaml.Controls;
using System.Collections;
using Windows.UI.Xaml;

namespace TelmeTia.Engineer
{
    public class EWidgetsStack
    {
        Stack<EWidget> widgetsStack = null;
        EWidgetsMgr widgetMgr = null;
        public EWidgetsStack(EWidgetsMgr wgtMgr)
        {
            widgetsStack = new Stack<EWidget>();
            widgetsStack.Clear();
            widgetMgr = wgtMgr;
        }

        /// <summary>
        /// A different EWidget instance with the same appId counts as present, so AddWidget rejects
        /// it.
        /// </summary>
        public bool isWidgetInStack(EWidget widget)
        {
            foreach (var item in widgetsStack)
            {
                if (item.appId == widget.appId)
                {
                    
                    return true;
                }
                
            }
            return false;
        }

        public bool isWidgetInTop(EWidget widget)
        {
            // An empty stack returns false here instead of letting Peek throw.
            if (widgetsStack.Count > 0 && widgetsStack.Peek() == widget)
	        {
                return true;
	        }
            return false;
        }
        public bool AddWidget(EWidget widget)
        {
            if (!isWidgetInStack(widget))
            {
                widgetsStack.Push(widget);
                return true;
            }
            return false;
        }
        public bool CloseWidget(EWidget widget)
        {

            try
            {
                // On an empty stack, Peek throws and the catch returns false. For example, with A
                // at the bottom and B on top, closing A returns false; closing B pops it, and A
                // becomes current and visible again.
                if (widgetsStack.Peek() != widget)
                {
                    return false;
                }

                var wgt = widgetsStack.Pop();
                wgt.widgetOne.GetRootVisual().Children.Remove(wgt.widgetRootVisual);
                // After popping the last app no app is current.
                widgetMgr.currentWidget = widgetsStack.Count > 0 ? widgetsStack.Peek() : null;
                if (widgetMgr.currentWidget != null)
                {
                    widgetMgr.currentWidget.widgetRootVisual.Visibility = Visibility.Visible;
                }
                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }
        public bool ContainWidget(EWidget wgt)
        {
            return widgetsStack.Contains(wgt);
        }
        /// <summary>
        /// Stack.CopyTo copies in pop order, so the array lists the top widget first.
        /// </summary>
        public EWidget[] GetAllWidget()
        {
            EWidget[] arr = new EWidget[widgetsStack.Count];
            for (int i = 0; i < widgetsStack.Count; ++i)
            {
                widgetsStack.CopyTo(arr, 0);
            }
            return arr;
        }
    }
}
