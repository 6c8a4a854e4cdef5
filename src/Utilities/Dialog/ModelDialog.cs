/*
 * Builds a modal dialog from a ModelDialogControl layout, shows it over the current window and
 * reports which button was pressed. The constructor shapes the layout from DialogArgs: a Sheet
 * gets one generated row per label plus a cancel row, while alert, confirm and prompt dialogs fill
 * up to three fixed buttons. show() then adds the dialog to the window's root grid, sliding a
 * Sheet up inside a Canvas. It also swaps every visible frame's browser for a snapshot rectangle.
 * Any button click goes through btn_Click to CloseDialog, which undoes what show() added and calls
 * the callback with the dialog type, the button's Tag index and any prompt text, so the calls run
 * in the order constructor, show, then click.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using TelmeTia.Engineer;
using TelmeTia.Engineer.WindowControl;
using Windows.UI.Xaml.Shapes;

namespace TelmeTia.Utilities.Dialog
{
    /// <summary>
    /// Holds the state for one dialog, shared by the constructor, show and CloseDialog.
    /// </summary>
    public class ModelDialog
    {
        #region data

        //模态面板
        private ModelDialogControl dialogControl;


        //当前窗口
        private EWindow window;

        private FrameControl control;

        //窗口的根元素
        private Grid parentElement;

        /// <summary>
        /// Read again in show and CloseDialog to choose sheet or plain handling and whether to
        /// return the prompt text.
        /// </summary>
        private DialogArgs parameters;

        //计算当前显示的按钮个数
        private int buttonCount;


        /// <summary>
        /// Multicast delegate: the constructor's cb is its first target, and DialogCB adds or
        /// removes more; CloseDialog invokes all of them together with (type, index, value).
        /// </summary>
        private DialogCallBack callback;

        //从dialogControl获取的元素
        private Grid layoutNode;
        /// <summary>
        /// These references come from name lookups on the layout in the constructor and are used
        /// while dialogControl is alive.
        /// </summary>
        private TextBlock NDtitle;
        private TextBlock NDcontent;
        private TextBox NDtext;
        private Grid NDButtonPanel;
        //列表按钮组
        private Grid NDbuttonArray;
        private Button NDbutton1;
        private Button NDbutton2;
        private Button NDbutton3;
        private StackPanel NDTitlePanel;

        //回调事件
        public event DialogCallBack DialogCB
        {
            add { callback += value; }
            remove { callback -= value; }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="con">处于前端的控制器</param>
        /// <param name="dialogArgs">Dialog的参数</param>
        /// <param name="cb">Dialog的回调函数</param>
        public ModelDialog(FrameControl con, DialogArgs dialogArgs, DialogCallBack cb)
        {
            //初始化窗口
            window = con.window;
            control = con;
            // The dialog goes into the element named by the window's open parameters, not the
            // window root itself, and the cast requires that element to be a Grid.
            parentElement = (Grid)window.windowRootControl.FindName(window.openParams.wndName);

            //初始化Paramters
            this.parameters = dialogArgs;

            //初始化回调函数
            this.callback = cb;

            dialogControl = new ModelDialogControl();

            layoutNode = dialogControl.GetLayout();

            NDtitle = (TextBlock)layoutNode.FindName("title");
            NDcontent = (TextBlock)layoutNode.FindName("content");
            NDtext = (TextBox)layoutNode.FindName("text");
            NDButtonPanel = (Grid)layoutNode.FindName("ButtonPanel");
            NDbuttonArray = (Grid)layoutNode.FindName("buttonArray");
            NDbutton1 = (Button)layoutNode.FindName("button1");
            NDbutton2 = (Button)layoutNode.FindName("button2");
            NDbutton3 = (Button)layoutNode.FindName("button3");
            NDTitlePanel = (StackPanel)layoutNode.FindName("TitlePanel");

            //如果是操作单Dialog
            if (dialogArgs.type == DialogType.Sheet)
            {
                // A sheet sits at the bottom of its host.
                dialogControl.VerticalAlignment = VerticalAlignment.Bottom;
                //如果操作单没有title
                if (!String.IsNullOrEmpty(dialogArgs.title))
                {
                    NDtitle.Text = dialogArgs.title;
                }
                else
                {
                    NDtitle.Visibility = Visibility.Collapsed;
                }
                // A sheet shows only its optional title and the generated button list; the content
                // text, text box and fixed buttons panel are not used.
                NDcontent.Visibility = Visibility.Collapsed;
                NDtext.Visibility = Visibility.Collapsed;
                NDButtonPanel.Visibility = Visibility.Visible;
                NDbuttonArray.Visibility = Visibility.Visible;

                RowDefinition rowDefinition;

                //设置按钮数
                int i = 0;
                // Each label gets its own row and a button whose Tag is its index; labels
                // {"A","B"} give rows 0 and 1 with Tags 0 and 1.
                for (i = 0; i < parameters.buttonLabel.Length; i++)
                {
                    rowDefinition = new RowDefinition();
                    NDbuttonArray.RowDefinitions.Add(rowDefinition);

                    Button btn = new Button();
                    btn.Tag = i;
                    btn.Height = 72;
                    btn.Content = parameters.buttonLabel[i];
                    btn.Margin = new Thickness(20, 10, 20, 10);
                    btn.HorizontalAlignment = HorizontalAlignment.Stretch;
                    btn.Click += btn_Click;
                    NDbuttonArray.Children.Add(btn);

                    Grid.SetRow(btn, i);
                }

                //添加一个取消按钮
                rowDefinition = new RowDefinition();
                // After the loop i equals buttonLabel.Length, so the cancel button takes the last
                // row and Tag = Length; with two labels it lands in row 2 with Tag 2, which tells
                // the callback it was cancel and not a label.
                NDbuttonArray.RowDefinitions.Add(rowDefinition);

                Button btn_cancel = new Button();
                btn_cancel.Content = parameters.buttonCancel;
                btn_cancel.Tag = i;
                btn_cancel.Height = 72;
                btn_cancel.Margin = new Thickness(20, 10, 20, 10);
                btn_cancel.HorizontalAlignment = HorizontalAlignment.Stretch;
                btn_cancel.Click += btn_Click;
                NDbuttonArray.Children.Add(btn_cancel);
                Grid.SetRow(btn_cancel, i);
            }
            //如果是其他Dialog
            else
            {
                //设置标题和内容
                NDtitle.Text = dialogArgs.title;
                // Alert, confirm and prompt dialogs all show title and message; only the text box
                // and buttons differ by type.
                NDcontent.Text = dialogArgs.message;

                //type 2 表示带文本框
                if (dialogArgs.type == DialogType.PromptDialog)
                {
                    //设置可见性
                    NDtext.Visibility = Visibility.Visible;
                    //设置文本框的值
                    NDtext.Text = dialogArgs.inputText;
                }
                else
                {
                    // Alert and confirm dialogs keep the text box hidden, and CloseDialog returns
                    // an empty value for them.
                    NDtext.Visibility = Visibility.Collapsed;
                }

                //判断当前显示出几个按钮
                //0:Alert
                //1:Confirm
                //2:Prompt
                if (dialogArgs.type == DialogType.AlertDialog)
                {
                    // An alert reads buttonLabel[0], so its labels must have at least one entry.
                    buttonCount = 1;
                }
                else if (dialogArgs.type == DialogType.ConfirmDialog)
                {
                    //如果按钮params长度大于0
                    if (dialogArgs.buttonLabel.Length > 0)
                    {
                        //如果按钮Params小于4
                        if (dialogArgs.buttonLabel.Length < 4)
                        {
                            // Confirm takes at most three labels: 2 labels give 2 buttons, 5
                            // labels give 3 buttons showing labels 0 to 2, and the rest are
                            // ignored.
                            buttonCount = dialogArgs.buttonLabel.Length;
                        }
                        //如果不小于4 限制3个
                        else
                        {
                            buttonCount = 3;
                        }
                    }
                    //如果长度为0
                    else
                    {
                        // With no labels none of the button branches below runs, so no fixed
                        // button gets a Tag, label or click handler.
                        buttonCount = 0;
                    }
                }
                else if (dialogArgs.type == DialogType.PromptDialog)
                {
                    // A prompt always uses two buttons, so buttonLabel must hold at least two
                    // entries.
                    buttonCount = 2;
                }

                //给出一个按钮的情况
                if (buttonCount == 1)
                {
                    // A single button uses the middle slot, button2, and reports index 0.
                    NDbutton1.Visibility = Visibility.Collapsed;
                    NDbutton2.Visibility = Visibility.Visible;
                    NDbutton3.Visibility = Visibility.Collapsed;
                    NDbutton2.Tag = 0;
                    NDbutton2.Content = dialogArgs.buttonLabel[0];
                    NDbutton2.Click += btn_Click;
                }
                //给出两个按钮情况
                else if (buttonCount == 2)
                {
                    // Two buttons use the outer slots, button1 as index 0 and button3 as index 1,
                    // with the middle one collapsed.
                    NDbutton1.Visibility = Visibility.Visible;
                    NDbutton2.Visibility = Visibility.Collapsed;
                    NDbutton3.Visibility = Visibility.Visible;
                    NDbutton1.Tag = 0;
                    NDbutton3.Tag = 1;
                    NDbutton1.Content = dialogArgs.buttonLabel[0];
                    NDbutton3.Content = dialogArgs.buttonLabel[1];

                    NDbutton1.Click += btn_Click;
                    NDbutton3.Click += btn_Click;
                }
                //出现三个按钮的情况
                else if (buttonCount == 3)
                {
                    // Three buttons map left to right onto indices 0, 1 and 2.
                    NDbutton1.Visibility = Visibility.Visible;
                    NDbutton2.Visibility = Visibility.Visible;
                    NDbutton3.Visibility = Visibility.Visible;
                    NDbutton1.Tag = 0;
                    NDbutton2.Tag = 1;
                    NDbutton3.Tag = 2;
                    NDbutton1.Content = dialogArgs.buttonLabel[0];
                    NDbutton2.Content = dialogArgs.buttonLabel[1];
                    NDbutton3.Content = dialogArgs.buttonLabel[2];

                    NDbutton1.Click += btn_Click;
                    NDbutton2.Click += btn_Click;
                    NDbutton3.Click += btn_Click;
                }
            }
        }

        //阻止用户返回
        private void _page_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        private void dialogControl_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 操作单上移结束完成
        /// </summary>
        private void dialogControl_CloseAnimal(object sender)
        {
             parentElement.Children.Remove(dialogControl);
             dialogControl = null;
        }


        /// <summary>
        /// Needs the constructor to have run and CloseDialog not yet, since it adds dialogControl
        /// to the tree.
        /// </summary>
        public void show()
        {
            //如果是操作单，上移显示
            if (parameters.type == DialogType.Sheet)
            {
                //渲染控件，获得应有的大小
                dialogControl.Measure(parentElement.DesiredSize);
                // Measuring against the parent's desired size fills DesiredSize, which sets the
                // canvas height before layout runs.
                Size size = dialogControl.DesiredSize;

                //创建一个Canvas画布
                Canvas canvas = new Canvas();
                // CloseDialog looks up this name to remove the canvas, and the dialog with it.
                canvas.Name = "canvas";
                canvas.Height = size.Height;
                canvas.VerticalAlignment = VerticalAlignment.Bottom;
                canvas.HorizontalAlignment = HorizontalAlignment.Stretch;
                //设置dialogControl的宽度
                dialogControl.Width = parentElement.ActualWidth;

                // The sheet starts 100 pixels above its desired height: with a height of 400
                // Canvas.Top starts at 300, and the animation eases it to 0 over 0.1 seconds so it
                // slides up.
                Canvas.SetTop(dialogControl, size.Height - 100);
                Canvas.SetLeft(dialogControl, 0);

                //最后添加到LayoutRoot中
                canvas.Children.Add(dialogControl);
                parentElement.Children.Add(canvas);

                Storyboard storyboard = new Storyboard();
                // HoldEnd keeps Canvas.Top at 0 after the animation finishes.
                storyboard.FillBehavior = FillBehavior.HoldEnd;

                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.AutoReverse = false;
                doubleAnimation.To = 0;
                doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.1));
                ExponentialEase exponentialEase = new ExponentialEase();
                exponentialEase.EasingMode = EasingMode.EaseOut;
                doubleAnimation.EasingFunction = exponentialEase;

                storyboard.Children.Add(doubleAnimation);
                Storyboard.SetTarget(doubleAnimation, dialogControl);
                // The parenthesised path targets the Canvas.Top attached property on
                // dialogControl.
                Storyboard.SetTargetProperty(doubleAnimation, "(Canvas.Top)");

                //开始启动动画
                storyboard.Begin();
            }
            //否则直接添加
            else
            {
                // Non-sheet dialogs are added straight to the host grid with no animation.
                parentElement.Children.Add(dialogControl);
            }
            // Every visible frame gets a rectangle painted with a snapshot of its browser, named
            // "rect_" plus the frame name, and its browser is collapsed; CloseDialog uses that
            // name to undo the swap.
            List<FrameControl> frameControls = window.GetAllFrameControls();

            foreach (FrameControl f in frameControls)
            {
                if (f.Visibility == Visibility.Visible)
                {
                    WebViewBrush webViewBrush = new WebViewBrush();

                    //生成截图
                    webViewBrush.SetSource(f.Browser);
                    // Redraw takes the browser's current content into the brush before the browser
                    // is hidden.
                    webViewBrush.Redraw();

                    Rectangle rectangle = new Rectangle();
                    rectangle.Name = "rect_" + f.Name;
                    rectangle.Fill = webViewBrush;

                    f._LayoutRoot.Children.Add(rectangle);

                    //隐藏Webview
                    f.Browser.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 获取点击的按钮
        /// 当点击按钮时，执行回调函数，返回值
        /// 并且将dialogControl从UI visual tree中移除
        /// 并且将dialogControl的值赋值为null
        /// </summary>
        /// <param name="sender">点击的按钮</param>
        /// <param name="e">事件EventArgs</param>
        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            // A sender that is not a Button leaves the index at 0.
            Button btn = sender as Button;
            int index = 0;
            string value = "";
            if (btn != null)
            {
                // The Tag was set to an int in the constructor, so it unboxes directly to the
                // button's index.
                index = (int)btn.Tag;
            }

            //获取输入框的值
            if (parameters.type == DialogType.PromptDialog)
            {
                // The text box is read before the dialog is removed and its reference dropped.
                value = NDtext.Text;
            }


            // A sheet lives inside the canvas, so removing the canvas takes the dialog out of the
            // tree.
            if (parameters.type == DialogType.Sheet)
            {
                Canvas canvas = parentElement.FindName("canvas") as Canvas;
                parentElement.Children.Remove(canvas);
            }
            else
            {
                parentElement.Children.Remove(dialogControl);
            }

            dialogControl = null;

            List<FrameControl> frameControls = window.GetAllFrameControls();

            foreach (FrameControl f in frameControls)
            {
                // Only frames that got a snapshot rectangle in show have it removed and their
                // browser made visible again.
                Rectangle r = f._LayoutRoot.FindName("rect_" + f.Name) as Rectangle;
                if (r != null)
                {
                    f._LayoutRoot.Children.Remove(r);
                    f.Browser.Visibility = Visibility.Visible;
                }
            }

            //执行回调函数
            if (callback != null)
            {
                // The callback runs after the dialog is gone and the browsers are restored, so
                // handlers see the page in its normal state.
                callback(parameters.type, index, value);
            }
        }

        //dialog按钮点击时事件
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Shared by the generated sheet buttons, the cancel button and the fixed buttons; the
            // Tag on the sender tells them apart.
            CloseDialog(sender, e);
        }
    }
}
