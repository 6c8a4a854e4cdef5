/*
 * Plays page-transition animations between two windows' root controls and reports completion
 * through a callback. `start` takes each window's root control (null when the window is null),
 * picks one builder by animation id, and runs the two storyboards it returns at the same time.
 * Only the outgoing storyboard's completion calls the callback. Each builder fills its storyboards
 * with keyframe animations on a TranslateTransform offset, opacity, PlaneProjection rotation or
 * Visibility. Before any animation is added, the builder assigns a fresh transform or projection
 * to the control, so the animation has a target. `GetAnimalTypeAndModeById` is separate: it turns
 * a numeric id into a type and mode pair from the constants below.
 */
#pragma warning disable 1591

using System;

//System
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Animation;

//TelmeTia
using TelmeTia.Engineer;
using TelmeTia.EUEx;
using TelmeTia.Platform;
//WindowControl
using TelmeTia.Engineer.WindowControl;

using TelmeTia.Utilities;


namespace TelmeTia.Utilities
{
    /// <summary>
    /// Receives the window being replaced and the window being shown, in that order. `start` passes
    /// its own arguments through unchanged, so either one may be null when the caller passed null.
    /// </summary>
    public delegate void AnimalCallback(EWindow oldWin, EWindow newWin);

    /// <summary>
    /// Holds only constants and static methods and keeps no state between calls. Each call to
    /// `start` builds its own storyboards and sets up the controls it receives.
    /// </summary>
    class AnimalHelper
    {
        /// <summary>
        /// Type codes that `GetAnimalTypeAndModeById` writes to its `type` output. `start` does not
        /// read them; it dispatches on the EUExConstants ids directly.
        /// </summary>
        public const int AnimalType_None = 0;
        public const int AnimalType_Rotate = 1;
        public const int AnimalType_Slide = 2;
        public const int AnimalType_Swivel = 3;
        public const int AnimalType_Turnstile = 4;
        public const int AnimalType_Roll = 5;

        /// <summary>
        /// A mode value means something only together with its type. The turnstile, swivel and
        /// slide modes each reuse small numbers starting at 0, so the same mode number stands for
        /// different directions under different types.
        /// </summary>
        public const int Animal_TurnstileMode_Back = 0;
        public const int Animal_TurnstileMode_Forward = 1;

        public const int Animal_SwivelMode_Back = 0;
        public const int Animal_SwivelMode_Forward = 1;

        /// <summary>
        /// Slide directions, used by ids 1 to 4 in `GetAnimalTypeAndModeById`.
        /// </summary>
        public const int Animal_SlideMode_Down = 0;
        public const int Animal_SlideMode_Up = 1;
        public const int Animal_SlideMode_Right = 2;
        public const int Animal_SlideMode_Left = 3;

        /// <summary>
        /// Modes paired with `AnimalType_Rotate` by ids 9 to 12 in `GetAnimalTypeAndModeById`.
        /// </summary>
        public const int Animal_RotateMode_90Clockwise = 0;     
        public const int Animal_RotateMode_90CounterClockwise = 0;
        public const int Animal_RotateMode_180Clockwise = 0;
        public const int Animal_RotateMode_180CounterClockwise = 0;


        /// <summary>
        /// getAnimalTypeAndModeById
        /// </summary>
        /// <param name="aniId"></param>
        /// <param name="type"></param>
        /// <param name="mode"></param>
        public static void GetAnimalTypeAndModeById(int aniId, out int type,out int mode)
        {
            // The None id from EUExConstants is tested before the literal ids 1 to 12. Ids that
            // match none of these reach the final else and get the same None/0 pair, so both out
            // values are assigned on every path.
            if (aniId == EUExConstants.Constant_UexWindowAnimalId_None)
            {
                type = AnimalHelper.AnimalType_None;
                mode = 0;
            }
            else if (aniId == 1)
            {
                // Ids 1 to 4 all give a slide. Only the mode differs: 1 right, 2 left, 3 down, 4
                // up. For example, aniId 3 yields type 2 (Slide) and mode 0
                // (`Animal_SlideMode_Down`).
                type = AnimalHelper.AnimalType_Slide;
                mode = AnimalHelper.Animal_SlideMode_Right;
            }
            else if (aniId == 2)
            {
                type = AnimalHelper.AnimalType_Slide;
                mode = AnimalHelper.Animal_SlideMode_Left;
            }
            else if (aniId == 3)
            {
                type = AnimalHelper.AnimalType_Slide;
                mode = AnimalHelper.Animal_SlideMode_Down;
            }
            else if (aniId == 4)
            {
                type = AnimalHelper.AnimalType_Slide;
                mode = AnimalHelper.Animal_SlideMode_Up;
            }
            else if (aniId == 5)
            {
                // Ids 5 and 6 give the swivel type, forward and back. For example, aniId 6 yields
                // type 3 and mode 0.
                type = AnimalHelper.AnimalType_Swivel;
                mode = AnimalHelper.Animal_SwivelMode_Forward;
            }
            else if (aniId == 6)
            {
                type = AnimalHelper.AnimalType_Swivel;
                mode = AnimalHelper.Animal_SwivelMode_Back;
            }
            else if (aniId == 7)
            {
                // Ids 7 and 8 give the turnstile type. Forward is mode 1 and back is mode 0, so
                // aniId 7 yields type 4 and mode 1.
                type = AnimalHelper.AnimalType_Turnstile;
                mode = AnimalHelper.Animal_TurnstileMode_Forward;
            }
            else if (aniId == 8)
            {
                type = AnimalHelper.AnimalType_Turnstile;
                mode = AnimalHelper.Animal_TurnstileMode_Back;
            } 
            else if (aniId == 9)
            {
                // Ids 9 to 12 give the rotate type, each paired with one of the four rotate mode
                // constants.
                type = AnimalHelper.AnimalType_Rotate;
                mode = AnimalHelper.Animal_RotateMode_90Clockwise;
            }
            else if (aniId == 10)
            {
                type = AnimalHelper.AnimalType_Rotate;
                mode = AnimalHelper.Animal_RotateMode_90CounterClockwise;
            }
            else if (aniId == 11)
            {
                type = AnimalHelper.AnimalType_Rotate;
                mode = AnimalHelper.Animal_RotateMode_180Clockwise;
            }
            else if (aniId == 12)
            {
                type = AnimalHelper.AnimalType_Rotate;
                mode = AnimalHelper.Animal_RotateMode_180CounterClockwise;
            }
            else
            {
                // Fallback for negative ids, ids above 12, and any other unmatched value. The
                // caller gets "no animation" rather than an error.
                type = AnimalHelper.AnimalType_None;
                mode = 0;
            }
        }

        /// <summary>
        /// startAnimal
        /// </summary>
        /// <param name="oldWin"></param>
        /// <param name="newWin"></param>
        /// <param name="aniId"></param>
        /// <param name="aniDuration"></param>
        /// <param name="cb"></param>
          //     0  没有动画  ;calback;
          //      1 从左到右；
          //      2 从右到左；
          //      3 从上到下；
          //      4 从下到上；
          //      5 淡入淡出
          //      6
          //      7
          //      8 向左翻转；
          //      9向右翻转；
          //     10  左移    起始页
          //     11 右移
          //     12 上移
          //     13 下移  结束页
        public static void start(EWindow oldWin,EWindow newWin, int aniId, int aniDuration, AnimalCallback cb)
        {
            // A null window gives a null control. Every builder checks each control for null and
            // leaves that side's storyboard without animations, so a transition from or to no
            // window still runs.
            WinControl inObj = newWin == null ? null : newWin.windowRootControl;
            WinControl outObj = oldWin == null ? null : oldWin.windowRootControl;

            // These two empty storyboards are used only when no builder runs, that is for the
            // ripple id or an id that matches no branch. Each builder call replaces both of them
            // through its out parameters.
            Storyboard inStoryboard = new Storyboard();
            Storyboard outStoryboard = new Storyboard();

   
            // The left and right flip ids are folded into the "no animation" path, so they call
            // back at once without building any storyboard.
            if (aniId == EUExConstants.Constant_UexWindowAnimalId_LeftFlip || aniId == EUExConstants.Constant_UexWindowAnimalId_RightFlip)
            {
                aniId = EUExConstants.Constant_UexWindowAnimalId_None;
            }

            // On this path the callback runs at once, on the calling thread, before `start`
            // returns, and no storyboard is begun. `cb` must not be null: invoking a null delegate
            // here, or in the completion handler below, throws NullReferenceException.
            if (aniId == EUExConstants.Constant_UexWindowAnimalId_None)
            {
                cb(oldWin, newWin);
                return;
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_LeftToRight)
            {
                // Slide-through case: the incoming control enters from the left while the outgoing
                // one leaves to the right. Both move one screen width over the same duration.
                AnimalHelper.LeftToRightAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_RightToLeft)
            {
                AnimalHelper.RightToLeftAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_UpToDown)
            {
                // Vertical slides use the screen height in place of the width. The Y offset is
                // animated instead of X.
                AnimalHelper.UpToDownAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_DownToUp)
            {
                AnimalHelper.DownToUpAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_FadeOutFadeIn)
            {
                // The fade animates Opacity only. It adds no offset animation and no Visibility
                // keyframes.
                AnimalHelper.FadeOutFadeInAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_LeftFlip)
            {
                AnimalHelper.LeftFlipAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_RightFlip)
            {
                AnimalHelper.RightFlipAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_Ripple)
            {
                // ripple: empty storyboards, the callback runs on completion
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_LeftToRightMoveIn)
            {
                // Move-in ids animate only the incoming control over the outgoing one. The
                // outgoing control stays in place until its Visibility switches to Collapsed at
                // the end.
                AnimalHelper.LeftToRightMoveInAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_RightToLeftMoveIn)
            {
                AnimalHelper.RightToLeftMoveInAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_TopToBottomMoveIn)
            {
                AnimalHelper.TopToBottomMoveInAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_BottomToTopMoveIn)
            {
                AnimalHelper.BottomToTopMoveInAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_LeftToRightReveal)
            {
                // Reveal ids are the reverse of move-in: the outgoing control slides away on top
                // and uncovers the incoming one, which does not move.
                AnimalHelper.LeftToRightRevealAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_RightToLeftReveal)
            {
                AnimalHelper.RightToLeftRevealAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_TopToBottomReveal)
            {
                AnimalHelper.TopToBottomRevealAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }
            else if (aniId == EUExConstants.Constant_UexWindowAnimalId_BottomToTopReveal)
            {
                // An id that matches no branch falls through with the two empty storyboards from
                // the start of the method. It then reaches the same completion handlers as the
                // ripple id.
                AnimalHelper.BottomToTopRevealAnimation(inObj, outObj, aniDuration, out inStoryboard, out outStoryboard);
            }

            
            


            // The Completed handler is attached before Begin, so even a storyboard that finishes
            // immediately still raises it. Stopping the storyboard releases its animated values,
            // so the animated properties go back to the values set directly on the controls.
            inStoryboard.Completed += (s, e) =>
            {
                Storyboard b = s as Storyboard;
                b.Stop();
            };
            // Begin does not block. Both storyboards run at the same time and `start` returns
            // before either finishes.
            inStoryboard.Begin();

            // Only the outgoing storyboard drives the callback. When outObj is null, or a builder
            // puts nothing into outStoryboard, the callback can fire before the incoming animation
            // has ended.
            outStoryboard.Completed += (s, e) =>
            {
                Storyboard b = s as Storyboard;
                b.Stop();
                // The callback runs after Stop, so it sees the controls with their animated values
                // already released.
                cb(oldWin, newWin);
            };
            outStoryboard.Begin();
        }

        #region UexWindowAnimal

        //1从左到右
        private static void LeftToRightAnimation(WinControl inObj, WinControl outObj, int aniDuration,
            out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // A duration of 0 means the default of 250 ms. Any other value, including a negative
            // one, is used as given for every keyframe time.
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            // Both out parameters must be assigned on every path, including when both controls are
            // null. The fresh storyboards also mean nothing carries over from an earlier
            // transition.
            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //left to right
            if (inObj != null)
            {    
                // The property path set below resolves only when RenderTransform is a
                // TranslateTransform. Assigning a new one also drops any offset left from a
                // previous transition, so X starts at 0.
                inObj.RenderTransform = new TranslateTransform();
                // Visible is set directly rather than through a keyframe. This keeps the incoming
                // control shown after Stop releases the storyboard's values.
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                
                
                // An EasingDoubleKeyFrame with no EasingFunction interpolates linearly. For
                // example, with a screen width of 480 and the 250 ms default, X is -480 at 0 ms,
                // -240 at 125 ms and 0 at 250 ms.
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The control starts one full screen width to the left, entirely off screen, and
                // ends at offset 0.
                s2.Value = -PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");
                inStoryboard.Children.Add(ani2);       
            }

            if (outObj != null)
            {
                // The outgoing control also gets a fresh transform, so its slide starts from
                // offset 0 whatever transform it had before.
                outObj.RenderTransform = new TranslateTransform();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The end value is the positive width, so the outgoing control leaves to the right
                // as the incoming one arrives from the left. With a width of 480, the two stay
                // exactly 480 apart at every moment.
                e2.Value = PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");


                // These are discrete Visibility keyframes: Visible from 0 ms, then Collapsed at
                // the end of the duration. The control stays drawn for the whole slide and is
                // hidden only once it is off screen.
                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // The offset and Visibility animations end at the same time. The outgoing
                // storyboard therefore lasts exactly aniDuration, which is when the callback
                // fires.
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }

        //2从右到左
        private static void RightToLeftAnimation(WinControl inObj, WinControl outObj, int aniDuration,
            out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // Same default as the other slides: 0 becomes 250 ms.
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //right to left
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;

                
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // Mirror of the left-to-right slide: the incoming control starts one width to the
                // right, off screen, and moves to 0.
                s2.Value =  PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");

                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
                outObj.RenderTransform = new TranslateTransform();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control ends one width to the left. At 125 ms out of 250 ms on a
                // 480-wide screen, in is at 240 and out is at -240.
                e2.Value = -PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");

                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }

        //3从上到下；
        private static void UpToDownAnimation(WinControl inObj, WinControl outObj, int aniDuration,
    out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // Vertical variant: offsets come from the screen height and target the
            // TranslateTransform Y.
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //up to down
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;

                
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // A negative height places the incoming control entirely above the screen. It
                // moves down to offset 0.
                s2.Value = -PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                // The Y path, like the X path, needs the TranslateTransform that was assigned to
                // RenderTransform just above.
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");
                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
                outObj.RenderTransform = new TranslateTransform();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control moves down by one screen height and leaves through the
                // bottom edge.
                e2.Value = PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }

        //4从下到上；
        private static void DownToUpAnimation(WinControl inObj, WinControl outObj, int aniDuration,
    out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // 0 becomes the 250 ms default here too.
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //down to top
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The incoming control starts one screen height below its place and moves up to 0.
                s2.Value = PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");
                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
                outObj.RenderTransform = new TranslateTransform();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control ends one height above the screen, leaving through the top
                // edge.
                e2.Value = -PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }

        //5淡入淡出
        private static void FadeOutFadeInAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // The fade uses the same 250 ms default as the slides.
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //FadeOutFadeIn
            if (inObj != null)
            {
                // The incoming control is made visible directly. Its opacity is then animated up
                // from 0 by the keyframes below.
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible ;

                // Example with the default duration: opacity 0 at 0 ms, 0.5 at 125 ms and 1 at 250
                // ms, since the keyframes interpolate linearly.
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 1.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.Opacity)");
                inStoryboard.Children.Add(ani2);
            }

            if (outObj != null)
            {
                // Nothing below animates this transform. Assigning it only replaces whatever
                // transform the outgoing control had, which clears an offset left by an earlier
                // slide.
                outObj.RenderTransform = new TranslateTransform();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The outgoing control fades from fully opaque to fully transparent over the same
                // duration as the incoming fade.
                s2.Value = 1.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.Opacity)");
                // Unlike the slides, the fade adds no Visibility keyframes. The outgoing control
                // is never collapsed by this storyboard.
                outStoryboard.Children.Add(ani2);
            }
        }

        
        //8向左翻转；
        private static void LeftFlipAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // This flip defaults to 1250 ms when given 0, unlike the 250 ms default of every other
            // builder.
            if (aniDuration == 0)
            {
                aniDuration = 1250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            
            //LeftFlip
            if (inObj != null)
            {
                // The RotationY path below resolves only when Projection is a PlaneProjection. A
                // fresh one also starts every rotation at 0.
                inObj.Projection = new PlaneProjection();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The incoming control turns from 180 degrees back to face-on. With the 1250 ms
                // default, it is at 90 degrees (edge-on) at 625 ms.
                s2.Value = 180;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.Projection).(PlaneProjection.RotationY)");

                // The incoming control is hidden for the first half and appears at aniDuration /
                // 2, when it is edge-on. The division is integer division, so 251 gives 125 ms.
                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration / 2));
                e3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, inObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // Both incoming animations are added to outStoryboard, not inStoryboard.
                // inStoryboard stays empty, and the callback waits for the incoming rotation as
                // well.
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }

            if (outObj != null)
            {
                outObj.Projection = new PlaneProjection();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control turns from face-on to -180 degrees, the opposite sense from
                // the incoming control's 180-to-0 turn.
                e2.Value = -180;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.Projection).(PlaneProjection.RotationY)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                // The outgoing control is collapsed at the halfway time, the same moment the
                // incoming control appears. Only one face is shown at a time.
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration / 2));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);           
            }
        }


        //9向右翻转；
        private static void RightFlipAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            // The right flip keeps the common 250 ms default. With it, the swap happens at 250 / 2
            // = 125 ms.
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //RightFlip
            if (inObj != null)
            {
                inObj.Projection = new PlaneProjection();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // Mirror of the left flip: the incoming control turns from -180 degrees to 0.
                s2.Value = -180;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.Projection).(PlaneProjection.RotationY)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration / 2));
                e3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, inObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // As in the left flip, the incoming animations go into outStoryboard, so the
                // callback waits for them.
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);

            }

            if (outObj != null)
            {
                outObj.Projection = new PlaneProjection();

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control turns from 0 to 180 degrees.
                e2.Value = 180;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.Projection).(PlaneProjection.RotationY)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration / 2));
                // The outgoing control is hidden at the halfway time, when it reaches 90 degrees.
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }


        /// <summary>
        /// Move-in from the left. The incoming control slides over the outgoing one, which does not
        /// move and is hidden when the slide ends. An aniDuration of 0 becomes 250 ms.
        /// </summary>
        private static void LeftToRightMoveInAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //left to right
            if (inObj != null)
            {  
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility =Windows.UI.Xaml.Visibility.Visible ;
                // ZIndex 1 against the outgoing control's 0 draws the incoming control on top
                // while it slides in.
                Canvas.SetZIndex(inObj, 1);
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The incoming control starts one screen width to the left and moves to 0.
                s2.Value = -PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");
                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
               // The outgoing control gets no new transform and no offset animation; it keeps its
               // current position. Its ZIndex of 0 puts it under the incoming control.
               Canvas.SetZIndex(outObj, 0);

                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // Only the Visibility animation is added, so the outgoing storyboard still lasts
                // aniDuration and the callback fires as the slide ends.
                outStoryboard.Children.Add(ani3);         
            }
        }

        /// <summary>
        /// Move-in from the right, the mirror of the left move-in.
        /// </summary>
        private static void RightToLeftMoveInAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //right to left
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility =Windows.UI.Xaml.Visibility.Visible;
                Canvas.SetZIndex(inObj, 1);
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The incoming control starts one screen width to the right and moves to 0, drawn
                // above the stationary outgoing control.
                s2.Value =  PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(s2);


                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");
                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
                Canvas.SetZIndex(outObj, 0);

                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // The outgoing control switches from Visible to Collapsed at aniDuration, so it is
                // hidden exactly when it is fully covered.
                outStoryboard.Children.Add(ani3);
            }
        }


        /// <summary>
        /// Move-in from the top: the same layering as the horizontal move-ins, animated on Y.
        /// </summary>
        private static void TopToBottomMoveInAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //top to bottom
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                Canvas.SetZIndex(inObj, 1);
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // A negative height starts the incoming control above the screen. It moves down to
                // 0.
                s2.Value = -PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");
                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
                Canvas.SetZIndex(outObj, 0);

                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // Only the discrete Visibility change is added for the outgoing control, which
                // does not move.
                outStoryboard.Children.Add(ani3);
            }
        }

        /// <summary>
        /// Move-in from the bottom: the incoming control rises over the stationary outgoing
        /// control.
        /// </summary>
        private static void BottomToTopMoveInAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //bottom to top
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                Canvas.SetZIndex(inObj, 1);
                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                // The incoming control starts one screen height below and moves up to 0.
                s2.Value = PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(s2);


                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e2.Value = 0.0;
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, inObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");
                inStoryboard.Children.Add(ani2);

            }

            if (outObj != null)
            {
                Canvas.SetZIndex(outObj, 0);

                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // The outgoing storyboard holds only the Visibility animation, which ends at
                // aniDuration.
                outStoryboard.Children.Add(ani3);
            }
        }


        /// <summary>
        /// Reveal to the right. The incoming control sits still underneath while the outgoing
        /// control slides off on top. An aniDuration of 0 becomes 250 ms.
        /// </summary>
        private static void LeftToRightRevealAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();
            

            //left to right
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                // The incoming control only gets a fresh transform, Visible and ZIndex 0; no
                // animation is added for it. inStoryboard stays empty and completes without moving
                // anything.
                Canvas.SetZIndex(inObj, 0);
            }

            if (outObj != null)
            {         
                outObj.RenderTransform = new TranslateTransform();
                // ZIndex 1 keeps the outgoing control above the incoming one, so the incoming
                // control is uncovered gradually as the outgoing one moves.
                Canvas.SetZIndex(outObj, 1);

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control moves right by one screen width. With a width of 480 and
                // 250 ms, half of the incoming control is uncovered at 125 ms.
                e2.Value = PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                // Both animations of the outgoing control end at aniDuration. The callback fires
                // once the incoming control is fully uncovered.
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }

        /// <summary>
        /// Reveal to the left, the mirror of the rightward reveal.
        /// </summary>
        private static void RightToLeftRevealAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //right to left
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                // The incoming control stays still under the outgoing one, at ZIndex 0, with no
                // animation of its own.
                Canvas.SetZIndex(inObj, 0);
            }

            if (outObj != null)
            {
                outObj.RenderTransform = new TranslateTransform();
                Canvas.SetZIndex(outObj, 1);

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control moves left by one screen width and uncovers the incoming
                // control from right to left.
                e2.Value = -PhoneInfo.GetPhoneScreenWidth();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.X)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }


        /// <summary>
        /// Reveal downward: the outgoing control slides down off the screen over the stationary
        /// incoming control.
        /// </summary>
        private static void TopToBottomRevealAnimation(WinControl inObj, WinControl outObj, int aniDuration,
    out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }
            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                // The incoming control is shown at its rest offset underneath, with no animation
                // added to inStoryboard.
                Canvas.SetZIndex(inObj, 0);
            }
            if (outObj != null)
            {         
                outObj.RenderTransform = new TranslateTransform();
                Canvas.SetZIndex(outObj, 1);

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0.0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();

                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control ends one screen height lower, fully off the bottom edge.
                e2.Value = PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");


                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }

        /// <summary>
        /// Reveal upward: the outgoing control slides up off the screen, uncovering the incoming
        /// control.
        /// </summary>
        private static void BottomToTopRevealAnimation(WinControl inObj, WinControl outObj, int aniDuration,
out Storyboard inStoryboard, out Storyboard outStoryboard)
        {
            if (aniDuration == 0)
            {
                aniDuration = 250;
            }

            inStoryboard = new Storyboard();
            outStoryboard = new Storyboard();

            //bottom to top
            if (inObj != null)
            {
                inObj.RenderTransform = new TranslateTransform();
                inObj.Visibility = Windows.UI.Xaml.Visibility.Visible;
                // The incoming control gets a fresh transform and stays at offset 0, below the
                // outgoing control.
                Canvas.SetZIndex(inObj, 0);
            }

            if (outObj != null)
            {
                outObj.RenderTransform = new TranslateTransform();
                Canvas.SetZIndex(outObj, 1);

                DoubleAnimationUsingKeyFrames ani2 = new DoubleAnimationUsingKeyFrames();
                EasingDoubleKeyFrame s2 = new EasingDoubleKeyFrame();
                s2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s2.Value = 0;
                ani2.KeyFrames.Add(s2);
                EasingDoubleKeyFrame e2 = new EasingDoubleKeyFrame();
                e2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                // The outgoing control ends one screen height above its place. It is collapsed at
                // the same moment by the Visibility keyframes below.
                e2.Value = -PhoneInfo.GetPhoneScreenHeight();
                ani2.KeyFrames.Add(e2);
                Storyboard.SetTarget(ani2, outObj);
                Storyboard.SetTargetProperty(ani2, "(UIElement.RenderTransform).(TranslateTransform.Y)");

                ObjectAnimationUsingKeyFrames ani3 = new ObjectAnimationUsingKeyFrames();
                DiscreteObjectKeyFrame s3 = new DiscreteObjectKeyFrame();
                s3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0.0));
                s3.Value = Windows.UI.Xaml.Visibility.Visible;
                ani3.KeyFrames.Add(s3);
                DiscreteObjectKeyFrame e3 = new DiscreteObjectKeyFrame();
                e3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(aniDuration));
                e3.Value = Windows.UI.Xaml.Visibility.Collapsed;
                ani3.KeyFrames.Add(e3);
                Storyboard.SetTarget(ani3, outObj);
                Storyboard.SetTargetProperty(ani3, "(UIElement.Visibility)");
                outStoryboard.Children.Add(ani2);
                outStoryboard.Children.Add(ani3);
            }
        }


        #endregion
    }
}
