/*
 * Keeps a window's popovers as FrameControls stacked over one main view Grid. popOverList runs
 * from bottom to top, and each popover's Canvas ZIndex is kept equal to its index in the list. The
 * main view sits at ZIndex -1, below every popover. openNew places a new popover on top, with its
 * margins worked out from the screen size. During a pre-open, new popovers stay collapsed and are
 * tracked in preOpenDict until load callbacks show that all have loaded; then all are shown at
 * once and the stored callback runs. Closing and each reorder method find popovers by Name or by
 * reference, then rewrite ZIndex values so they again match list positions.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Core;
using TelmeTia.EUEx;
using Newtonsoft.Json.Linq;
using TelmeTia.Platform;

namespace TelmeTia.Engineer.WindowControl
{
    /// <summary>
    /// Invoked from control_loadCompleteCB once every popover held back during a pre-open has
    /// loaded.
    /// </summary>
    public delegate void PreLoadFinishCallback();

    public sealed partial class PopOversControl : UserControl
    {
        /// <summary>
        /// The window from the most recent openNew call; the load callback reads its pre-open
        /// state.
        /// </summary>
        EWindow window;
        FrameControl parentControl;
        /// <summary>
        /// Order is bottom to top, and the index of each entry is also its ZIndex, so every reorder
        /// method must renumber after moving entries.
        /// </summary>
        List<FrameControl> popOverList = new List<FrameControl>();
        private Grid view;
        /// <summary>
        /// Replaced on every openNew call, so only the callback from the latest call is invoked
        /// when the pre-open batch completes.
        /// </summary>
        PreLoadFinishCallback preLoadFinishCb;
        /// <summary>
        /// Popovers opened during pre-open and not closed, each mapped to whether its page has
        /// loaded; emptied once all are shown.
        /// </summary>
        Dictionary<FrameControl, bool> preOpenDict = new Dictionary<FrameControl, bool>();

        public PopOversControl()
        {
            this.InitializeComponent();
        }

        //打开新的popover
        internal void openNew(EWindow win, FrameControl parent, EPopOverOpenParams parameters, PreLoadFinishCallback cb)
        {
            //判断pop名字是否已存在
            for (int i = 0; i < popOverList.Count; i++) 
            {
                // Names act as keys for every other lookup here, so a request whose name is
                // already in use returns at once and changes nothing, not even the stored window
                // or callback.
                FrameControl control = popOverList[i];
                if (control.Name == parameters.name) 
                {
                    return;
                }
            }
            // These are stored per call, so later opens overwrite the window and callback that an
            // earlier, still pending pre-open will use.
            this.window = win;
            this.parentControl = parent;
            this.preLoadFinishCb = cb;

            //新建popover
            FrameControl newPopOver = new FrameControl(win, parameters);
            newPopOver.Name = parameters.name;
            newPopOver.HorizontalAlignment = HorizontalAlignment.Stretch;
            newPopOver.VerticalAlignment = VerticalAlignment.Stretch;
            double phoneWidth = PhoneInfo.GetPhoneScreenWidth();
            double phoneHeight = PhoneInfo.GetPhoneScreenHeight();
            // Right and bottom margins are what is left of the screen after the popover. For
            // example, on a 480x800 screen with x=10, y=20, width=200, height=300, the margin is
            // (10, 20, 270, 480).
            Thickness margin = new Thickness(parameters.x, parameters.y, phoneWidth - parameters.x - parameters.width, phoneHeight - parameters.y - parameters.height);
            newPopOver.Margin = margin;
            newPopOver.Width = parameters.width;
            newPopOver.Height = parameters.height;

            //设置fontSize
            if (parameters.fontSize != 0) 
            {
                // A fontSize of 0 means none was given, so the inherited size is kept.
                newPopOver.FontSize = parameters.fontSize;
            }

            newPopOver.parentControl = parent;
            // The count before Add is the new popover's list index, so it lands on top. With two
            // popovers already open it gets ZIndex 2.
            Canvas.SetZIndex(newPopOver, popOverList.Count);
            popOverList.Add(newPopOver);

            //预加载popover
            if (((window.openParams.flag & EUExConstants.Constant_UexWindowFlag_PreOpen) == EUExConstants.Constant_UexWindowFlag_PreOpen) && window.IsPreOpening == EWindow.PreOpening_OnGoing)
            {
                // When the window was opened with the PreOpen flag and pre-opening is still
                // ongoing, the popover stays hidden and is recorded as not yet loaded.
                newPopOver.Visibility = Visibility.Collapsed;
                preOpenDict.Add(newPopOver, false);
            }
            else 
            {
                newPopOver.Visibility = Visibility.Visible;
            }
            // The handler is attached before the popover enters the visual tree, so its load
            // result is not missed.
            newPopOver.loadCompleteCB += control_loadCompleteCB;
            this.PopOvers.Children.Add(newPopOver);
        }

        /// <summary>
        /// Results other than success are ignored, so a pre-opened popover whose load failed stays
        /// false in preOpenDict.
        /// </summary>
        void control_loadCompleteCB(FrameControl control, int res)
        {
            if (res == EUExConstants.Constant_CallbackIntValue_Success) 
            {
                //popover加载完成
                if (preOpenDict.ContainsKey(control)) 
                {
                    // Popovers opened outside a pre-open are not in the dictionary and only take
                    // part in the completion check below.
                    preOpenDict[control] = true;
                }
                //当全部加载完成
                if (window.IsPreOpening == EWindow.PreOpening_Finish)
                {
                    // Any popover that has not loaded stops the check. An empty dictionary passes,
                    // so the callback still runs and the state is reset.
                    foreach (KeyValuePair<FrameControl, bool> keyPair in preOpenDict)
                    {
                        if (keyPair.Value == false) 
                        {
                            return;
                        }
                    }
                    foreach (KeyValuePair<FrameControl, bool> keyPair in preOpenDict)
                    {
                        keyPair.Key.Visibility = Visibility.Visible;
                    }
                    preOpenDict.Clear();
                    preLoadFinishCb();
                    // Resetting to None means later load callbacks skip this block, so the batch
                    // is shown and the callback is invoked only once.
                    window.IsPreOpening = EWindow.PreOpening_None;
                }
            }
        }

        //关闭popover
        internal void ClosePopOver(EWindow win, FrameControl control, string name) 
        {
            // Only the first popover with the matching name is closed.
            for (int i = 0; i < popOverList.Count; i++) 
            {
                FrameControl popControl = popOverList[i];
                if (popControl.Name == name)
                {
                    for (int j = i + 1; j < popOverList.Count; j++) 
                    {
                        // Every popover above the closed one moves down by one so indices stay
                        // contiguous. Closing A from [A,B,C] gives B ZIndex 0 and C ZIndex 1.
                        Canvas.SetZIndex(popOverList[j], j - 1);
                    }
                    this.PopOvers.Children.Remove(popControl);
                    popOverList.Remove(popControl);
                    // A pre-opened popover closed before it loaded no longer holds the others back.
                    if (preOpenDict.Remove(popControl))
                    {
                        // The closed control is no longer in the dictionary, so this call only
                        // re-runs the all-loaded check and may complete the batch it was blocking.
                        control_loadCompleteCB(popControl, EUExConstants.Constant_CallbackIntValue_Success);
                    }
                    break;
                }
            }
        }

        //设置popover的frame
        internal void SetPopOverFrame(EWindow win, FrameControl control, string name, int x, int y, int w, int h)
        {
            // There is no break, so every popover with this name is resized. Stacking order is
            // left unchanged.
            foreach (FrameControl popControl in popOverList)
            {
                if (popControl.Name == name)
                {
                    double phoneWidth = PhoneInfo.GetPhoneScreenWidth();
                    double phoneHeight = PhoneInfo.GetPhoneScreenHeight();

                    popControl.Width = w;
                    popControl.Height = h;
                    // This is the same margin formula as openNew: what remains of the screen right
                    // of and below the frame.
                    Thickness margin = new Thickness(x, y, phoneWidth - x - w, phoneHeight - y - h);
                    popControl.Margin = margin;
                }
            }
        }

        //执行popover的脚本
        internal async void EvaluatePopOverScript(EWindow win, FrameControl control, string inPopName, string inScript)
        {
            // Only the first popover whose name matches runs the script.
            foreach (FrameControl popControl in popOverList)
            {
                if (popControl.Name == inPopName)
                {
                    Windows.UI.Core.DispatchedHandler handler = delegate
                    {
                        try
                        {
                            // Exceptions from running the script are swallowed, so a bad script
                            // has no effect on the caller.
                            popControl.Browser.InvokeScript("eval", new string[] { inScript });
                        }
                        catch (Exception e) { return; }
                    };
                    // The browser must be used on its own dispatcher thread. Because the method is
                    // async void, callers cannot await the script or observe its completion.
                    await popControl.Browser.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, handler);
                    break;
                }
            }
        }

        //添加主窗口
        internal void AddMainView(Grid view) 
        {
            this.view = view;
            this.PopOvers.Children.Add(view);
            // ZIndex -1 keeps the main view below every popover, since popovers start at 0.
            Canvas.SetZIndex(view, -1);
        }

        //将popover置于浏览器的顶层
        public void BringToFront(FrameControl control) 
        {
            // Matches by reference, not by name. Bringing A to the front of [A,B,C] gives B 0, C
            // 1, then the list [B,C,A] with A at 2.
            for (int i = 0; i < popOverList.Count; i++) 
            {
                if (control == popOverList[i])
                {
                    for (int j = i + 1; j < popOverList.Count; j++) 
                    {
                        Canvas.SetZIndex(popOverList[j], j - 1);
                    }
                    popOverList.Remove(control);
                    popOverList.Add(control);
                    Canvas.SetZIndex(control, popOverList.Count - 1);
                    break;
                }
            }
        }

        //将popover置于浏览器的底层
        public void SendToBack(FrameControl control) 
        {
            // The chosen popover moves to index 0 and every other popover is renumbered from 1
            // upward.
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (control == popOverList[i])
                {
                    Canvas.SetZIndex(control, 0);
                    popOverList.Remove(control);
                    popOverList.Insert(0, control);
                    for (int j = 1; j < popOverList.Count; j++)
                    {
                        Canvas.SetZIndex(popOverList[j], j);
                    }
                    break;
                }
            }
        }

        //将popover插入此popover之上
        public void InsertAbove(FrameControl control, string inName) 
        {
            FrameControl target = null;
            int targetIndex = -1;
            int controlIndex = -1;
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (control == popOverList[i])
                {
                    controlIndex = i;
                }
                if (inName == popOverList[i].Name)
                {
                    target = popOverList[i];
                    targetIndex = i;
                }
            }
            // Nothing changes unless both the moving control and the named target are in the list.
            if (control == null || target == null || controlIndex == -1 || targetIndex == -1) 
            {
                return;
            }
            popOverList.Remove(control);
            // The target's index is looked up again after removal, because removing an entry below
            // it shifts it down by one.
            for (int i = 0; i < popOverList.Count; i++) 
            {
                if (inName == popOverList[i].Name)
                {
                    target = popOverList[i];
                    targetIndex = i;
                    // Inserting right after the target puts the control one level above it.
                    // InsertAbove(A, "C") on [A,B,C] gives [B,C,A].
                    popOverList.Insert(targetIndex + 1, control);
                    break;
                }
            }
            // Every entry is renumbered, because the move may shift any index between the old and
            // new positions.
            for (int i = 0; i < popOverList.Count; i++) 
            {
                Canvas.SetZIndex(popOverList[i], i);
            }
        }

        //将popover插入此popover之下
        public void InsertBelow(FrameControl control, string inName)
        {
            FrameControl target = null;
            int targetIndex = -1;
            int controlIndex = -1;
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (control == popOverList[i])
                {
                    controlIndex = i;
                }
                if (inName == popOverList[i].Name)
                {
                    target = popOverList[i];
                    targetIndex = i;
                }
            }
            if (control == null || target == null || controlIndex == -1 || targetIndex == -1)
            {
                return;
            }
            popOverList.Remove(control);
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inName == popOverList[i].Name)
                {
                    target = popOverList[i];
                    targetIndex = i;
                    // Inserting at the target's index pushes the target up, leaving the control
                    // directly beneath it. InsertBelow(C, "A") on [A,B,C] gives [C,A,B].
                    popOverList.Insert(targetIndex, control);
                    break;
                }
            }
            for (int i = 0; i < popOverList.Count; i++)
            {
                Canvas.SetZIndex(popOverList[i], i);
            }
        }

        //将popover插入另一popover之上
        public void InsertPopoverAbovePopover(FrameControl control, string inNameA, string inNameB)
        {
            // This works like InsertAbove, but both popovers are found by name, and the control
            // argument plays no part.
            FrameControl popoverA = null;
            int popoverAIndex = -1;
            int popoverBIndex = -1;
            FrameControl popoverB = null;
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inNameA == popOverList[i].Name)
                {
                    popoverA = popOverList[i];
                    popoverAIndex = i;
                }
                if (inNameB == popOverList[i].Name)
                {
                    popoverB = popOverList[i];
                    popoverBIndex = i;
                }
            }
            if (popoverA == null || popoverB == null || popoverAIndex == -1 || popoverBIndex == -1)
            {
                return;
            }
            popOverList.Remove(popoverA);
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inNameB == popOverList[i].Name)
                {
                    popoverB = popOverList[i];
                    popoverBIndex = i;
                    // Popover A goes directly after B, one level above it, and then the whole list
                    // is renumbered.
                    popOverList.Insert(popoverBIndex + 1, popoverA);
                    break;
                }
            }
            for (int i = 0; i < popOverList.Count; i++)
            {
                Canvas.SetZIndex(popOverList[i], i);
            }
        }

        //将popover插入另一popover之下
        public void InsertPopoverBelowPopover(FrameControl control, string inNameA, string inNameB)
        {
            FrameControl popoverA = null;
            int popoverAIndex = -1;
            int popoverBIndex = -1;
            FrameControl popoverB = null;
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inNameA == popOverList[i].Name)
                {
                    popoverA = popOverList[i];
                    popoverAIndex = i;
                }
                if (inNameB == popOverList[i].Name)
                {
                    popoverB = popOverList[i];
                    popoverBIndex = i;
                }
            }
            if (popoverA == null || popoverB == null || popoverAIndex == -1 || popoverBIndex == -1)
            {
                return;
            }
            popOverList.Remove(popoverA);
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inNameB == popOverList[i].Name)
                {
                    popoverB = popOverList[i];
                    popoverBIndex = i;
                    // Popover A takes B's index, so it ends up just below B.
                    popOverList.Insert(popoverBIndex, popoverA);
                    break;
                }
            }
            for (int i = 0; i < popOverList.Count; i++)
            {
                Canvas.SetZIndex(popOverList[i], i);
            }
        }

        //将另一popover置于浏览器的顶层
        public void BringPopoverToFront(FrameControl control, string inName) 
        {
            // This works like BringToFront, but the popover is found by name.
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inName == popOverList[i].Name)
                {
                    FrameControl popover = popOverList[i];
                    for (int j = i + 1; j < popOverList.Count; j++)
                    {
                        Canvas.SetZIndex(popOverList[j], j - 1);
                    }
                    popOverList.Remove(popover);
                    popOverList.Add(popover);
                    Canvas.SetZIndex(popover, popOverList.Count - 1);
                    break;
                }
            }
        }

        //将另一个popover置于浏览器的底层
        public void SendPopoverToBack(FrameControl control, string inName)
        {
            // This works like SendToBack, but the popover is found by name.
            for (int i = 0; i < popOverList.Count; i++)
            {
                if (inName == popOverList[i].Name)
                {
                    FrameControl popover = popOverList[i];
                    Canvas.SetZIndex(popover, 0);
                    popOverList.Remove(popover);
                    popOverList.Insert(0, popover);
                    for (int j = 1; j < popOverList.Count; j++)
                    {
                        Canvas.SetZIndex(popOverList[j], j);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// This returns the live list, not a copy, so changes made by callers alter the stacking
        /// bookkeeping.
        /// </summary>
        internal List<FrameControl> GetAllPopOvers() 
        {
            return popOverList;
        }

        public Grid GetView(string name)
        {
            // Returns null when no element has that name or when the element is not a Grid.
            return this.LayoutRoot.FindName(name) as Grid;
        }
    }
}
