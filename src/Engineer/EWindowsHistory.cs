/*
 * Keeps an ordered list of windows, oldest first, and a separate current window, and drives
 * page-style navigation between them. The public navigation methods (Remove, back, forward, Jump,
 * GoBack, ShowAfterPreLoaded) choose a target window and pass it with one of the callbacks to
 * AnimalHelper.start. Each callback collapses the outgoing root control, shows the incoming one,
 * and tells each main frame its new state through OnStateChangeCallback. Where the history
 * changes, the callback prunes the list and removes the dropped controls from the grid. Add
 * registers a window collapsed, so a window becomes visible only through one of these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using TelmeTia;
using TelmeTia.EUEx;
using TelmeTia.Utilities;
using TelmeTia.Engineer.WindowControl;

namespace TelmeTia.Engineer
{
	/**
	 * Windows History
	 * store Window chain as a list
	 */
	public class EWindowsHistory
	{
		//Windows as a chain
		public List<EWindow> winHistory;
		//Current Window
		private EWindow current;

		/// <summary>
		/// Starts with an empty history, so Remove, back and GoBack return false or do nothing
		/// until windows are added.
		/// </summary>
		public EWindowsHistory()
		{
			winHistory = new List<EWindow>();
			winHistory.Clear();
		}

		/**
		 * open a exist window
		 * @param oldWin the current window
		 * @param newWin the exist window
		 */
		public void openExistCallback(EWindow oldWin, EWindow newWin)
		{
			//根窗口，无任何窗口前进切换
			if (newWin == null || newWin.windowRootControl == null)
			{
				return;
			}
            
			// Removing and re-adding moves an existing window to the end of the history instead of
			// duplicating it: [A,B,C] with newWin A becomes [B,C,A].
			winHistory.Remove(newWin);
			winHistory.Add(newWin);
            
			// The outgoing window is hidden only after the list is reordered, and a null old
			// window (no previous page) is allowed here.
			if (oldWin != null && oldWin.windowRootControl != null)
			{
				oldWin.windowRootControl.Visibility = Visibility.Collapsed;
				oldWin.windowRootControl.GetMainFrame().OnStateChangeCallback(false);
			}
            

			current = newWin;
			newWin.windowRootControl.Visibility = Visibility.Visible;
			newWin.windowRootControl.GetMainFrame().OnStateChangeCallback(true);
		}

		/**
		 * open a new window
		 * @param oldWin the current window
		 * @param newWin the new window
		 */
		public void openNewCallback(EWindow oldWin, EWindow newWin)
		{
			WinControl oldControl;
			WinControl newControl;

			if (oldWin == null || oldWin.windowRootControl == null)
			{
				oldControl = null;
			}
			else
			{
				oldControl = oldWin.windowRootControl;
				oldControl.Visibility = Visibility.Collapsed;
				oldControl.GetMainFrame().OnStateChangeCallback(false);
			}

			if (newWin == null || newWin.windowRootControl == null)
			{
				newControl = null;
				return;
			}

			if (oldWin != null)
			{
				// Everything after oldWin's position is dropped except newWin, so opening from the
				// middle discards the forward history. Example: [A,B,C,D] with oldWin B and newWin
				// D removes only C, giving [A,B,D]. If oldWin is not in the list, pos is -1 and
				// every entry except newWin is removed.
				int pos = winHistory.IndexOf(oldWin);
				Grid rootGrid = oldWin.widget.windowsVisual as Grid;
				int len = winHistory.Count - 1;
				for (int i = len; i > pos; i--)
				{
					if (newWin != winHistory[i])
					{
						// The control is detached from oldWin's grid before the list entry goes,
						// so the visual tree and the history shrink together.
						rootGrid.Children.Remove(winHistory[i].windowRootControl);
						winHistory.RemoveAt(i);
					}
				}
			}
			newControl = newWin.windowRootControl;
            
			current = newWin;
			newWin.windowRootControl.Visibility = Visibility.Visible;
			newControl.GetMainFrame().OnStateChangeCallback(true);
		}

		/**
		 * Close current window
		 * @param oldWin get the previous window from current window
		 * @param newWin the previous window
		 */
		public void closeCallback(EWindow oldWin, EWindow newWin)
		{
			// pos > 0 keeps the first window from being closed here.
			int pos = winHistory.IndexOf(oldWin);
			if (pos > 0)
			{
				Grid rootGrid = oldWin.widget.windowsVisual as Grid;
				//移除其及其以上的所有窗口
				for (int i = winHistory.Count - 1; i >= pos; i--)
				{
					rootGrid.Children.Remove(winHistory[i].windowRootControl);
					winHistory.RemoveAt(i);
				}
				//刷新当前窗口
				current = winHistory[winHistory.Count - 1];
				current.windowRootControl.Visibility = Visibility.Visible;
				current.windowRootControl.GetMainFrame().OnStateChangeCallback(true);
			}
		}

		/**
		 * open the previous window
		 * @param oldWin the current window
		 * @param newWin the previous window
		 */
		public void backCallback(EWindow oldWin, EWindow newWin)
		{
			// Going back leaves the history untouched, so forward can return to the window that is
			// hidden here.
			oldWin.windowRootControl.Visibility = Visibility.Collapsed;
			oldWin.windowRootControl.GetMainFrame().OnStateChangeCallback(false);
            
			current = newWin;
			current.windowRootControl.Visibility = Visibility.Visible;
			current.windowRootControl.GetMainFrame().OnStateChangeCallback(true);
		}

		/**
		 * open the next Window if there is one
		 * @param oldWin current window
		 * @param newWin the target window
		 */
		public void forwardCallback(EWindow oldWin, EWindow newWin)
		{
			int pos = winHistory.IndexOf(oldWin);
			int count = winHistory.Count;
			// Switches only when oldWin is in the history and is not its last entry.
			if (pos >= 0 && pos < count - 1)
			{
				Panel rootGrid = oldWin.widget.windowsVisual as Panel;
				oldWin.windowRootControl.Visibility = Visibility.Collapsed;
				oldWin.windowRootControl.GetMainFrame().OnStateChangeCallback(false);
                
				current = newWin;
				current.windowRootControl.Visibility = Visibility.Visible;
				current.windowRootControl.GetMainFrame().OnStateChangeCallback(true);
            }
		}

		/**
		 * add a new window
		 * @param win a EWindow
		 */
		public void Add(EWindow win)
		{
			try
			{
				// Whatever CanShowWindow returns, the window is appended to the end of the history
				// and collapsed. Any exception here is caught and ignored, and the window may then
				// be missing from the history.
				if (winHistory.Count != 0)
				{
					Grid rootGrid = win.widget.windowsVisual as Grid;
					if (win.CanShowWindow())
					{
						winHistory.Add(win);
						win.windowRootControl.Visibility = Visibility.Collapsed;
					}
					else
					{
						winHistory.Add(win);
						win.windowRootControl.Visibility = Visibility.Collapsed;
					}
				}
				else
				{
					Windows.UI.Xaml.Controls.Panel rootGrid = win.widget.windowsVisual as Windows.UI.Xaml.Controls.Panel;
					if (win.CanShowWindow())
					{
						winHistory.Add(win);
						win.windowRootControl.Visibility = Visibility.Collapsed;
					}
					else
					{
						winHistory.Add(win);
						win.windowRootControl.Visibility = Visibility.Collapsed;
					}

				}
			}
			catch (Exception)
			{

			}
		}

		/**
		 * remove Window and its children
		 */
		public bool Remove(EWindow win,int aniId, int aniDuration)
		{
			// The main window can never be removed this way.
			if (win.openParams.wndName == EWindow.WIDGET_MAIN_WINDOW_NAME)
			{
				return false;
			}

			int pos = winHistory.IndexOf(win);
			// The list is not pruned here; closeCallback does that once the animation finishes, so
			// a true result means only that the close was started.
			if (pos > 0)
			{
				EWindow prevWin = winHistory[pos - 1];

				//关闭窗口时窗口动画aniId由关闭方法中定义,或者取默认aniId
				if (aniId == -1)
				{
					// An aniId of -1 means the caller gave no animation: the window's own opening
					// id 1 to 16 is mapped to the matching EUExConstants animation, so an opening
					// id of 3 closes with Constant_UexWindowAnimalId_DownToUp, and any other id is
					// used unchanged.
					switch (win.openParams.aniID)
					{
						case 1:
							aniId = EUExConstants.Constant_UexWindowAnimalId_RightToLeft;
							break;
						case 2:
							aniId = EUExConstants.Constant_UexWindowAnimalId_LeftToRight;
							break;
						case 3:
							aniId = EUExConstants.Constant_UexWindowAnimalId_DownToUp;
							break;
						case 4:
							aniId = EUExConstants.Constant_UexWindowAnimalId_UpToDown;
							break;
						case 5:
							aniId = EUExConstants.Constant_UexWindowAnimalId_FadeOutFadeIn;
							break;
						case 6:
							aniId = EUExConstants.Constant_UexWindowAnimalId_RightFlip;
							break;
						case 7:
							aniId = EUExConstants.Constant_UexWindowAnimalId_LeftFlip;
							break;
						case 8:
							aniId = EUExConstants.Constant_UexWindowAnimalId_Ripple;
							break;
						case 9:
							aniId = EUExConstants.Constant_UexWindowAnimalId_RightToLeftReveal;
							break;
						case 10:
							aniId = EUExConstants.Constant_UexWindowAnimalId_LeftToRightReveal;
							break;
						case 11:
							aniId = EUExConstants.Constant_UexWindowAnimalId_BottomToTopReveal;
							break;
						case 12:
							aniId = EUExConstants.Constant_UexWindowAnimalId_TopToBottomReveal;
							break;
						case 13:
							aniId = EUExConstants.Constant_UexWindowAnimalId_RightToLeftMoveIn;
							break;
						case 14:
							aniId = EUExConstants.Constant_UexWindowAnimalId_LeftToRightMoveIn;
							break;
						case 15:
							aniId = EUExConstants.Constant_UexWindowAnimalId_BottomToTopMoveIn;
							break;
						case 16:
							aniId = EUExConstants.Constant_UexWindowAnimalId_TopToBottomMoveIn;
							break;
						default:
							aniId = win.openParams.aniID;
							break;
					}
				}

				AnimalHelper.start(win, prevWin, aniId, aniDuration, closeCallback);
			}
			else
			{
				return false;
			}
			return true;
		}

		public void Jump(EWindow win)
		{
			int aniId = win.openParams.aniID;
			int aniDuration = win.openParams.aniDuration;
			// Animates from the current window and reorders the history via openExistCallback.
			AnimalHelper.start(current, win, aniId, aniDuration, openExistCallback);
		}

		private EWindow FindVisibleWindowInBackHistory(EWindow win)
		{
			//上一窗体
			int pos = winHistory.IndexOf(win);
			// Scans toward older windows, skipping any whose flag has the Hidden bit set. If win
			// is not in the history, IndexOf gives -1, pos starts at -2 and the result is null.
			pos--;

			//查找非隐藏的窗口
			while (pos >= 0)
			{
				if ((winHistory[pos].openParams.flag & EUExConstants.Constant_UexWindowFlag_Hidden) != EUExConstants.Constant_UexWindowFlag_Hidden)
				{
					return winHistory[pos];
				}
				pos--;
			}
			return null;

		}

		/**
		 * recover the previous windows visible
		 */
		public bool back(EWindow win, int aniId, int aniDuration)
		{
			if (win.openParams.wndName == EWindow.WIDGET_MAIN_WINDOW_NAME)
			{
				return false;
			}

			// The main window never goes back. Otherwise the target is the nearest older window
			// that is not hidden, and without one the call returns false.
			EWindow prevWin = FindVisibleWindowInBackHistory(win);
            
            // back窗体时，窗口动画aniId由back中定义，默认用上一窗口的动画
            if (prevWin != null)
            {
                if (aniId == -1)
                {
                    // With no aniId given, the animation of the window being returned to is used.
                    aniId = prevWin.openParams.aniID;
                }

                AnimalHelper.start(win, prevWin, aniId, aniDuration, backCallback);
            }
            else
            {
                return false;
            }
            return true;
		}

		private EWindow FindVisibleWindowInForwardHistory(EWindow win)
		{
			//next窗体
			int pos = winHistory.IndexOf(win);
			// Scans toward newer windows, skipping hidden ones. If win is not in the history, pos
			// starts at 0 and the whole list is searched from the start.
			pos++;

			//查找非隐藏的窗体
			while (pos < winHistory.Count)
			{
				if ((winHistory[pos].openParams.flag & EUExConstants.Constant_UexWindowFlag_Hidden) != EUExConstants.Constant_UexWindowFlag_Hidden)
				{
					return winHistory[pos];
				}
				pos++;
			}

			return null;
		}

		/**
		 * let next windows visible
		 */
		public bool forward(EWindow win, int aniId, int aniDuration)
		{
			EWindow nextWin = FindVisibleWindowInForwardHistory(win);
            
			if (nextWin != null)
            {
                if (aniId== -1)
                {
                    aniId = nextWin.openParams.aniID;
                }

                AnimalHelper.start(win, nextWin, aniId, aniDuration, forwardCallback);
            }
            else
            {
                return false;
            }
			return true;
		}

		public EWindow GetWindowByName(string name)
		{
			foreach (EWindow win in winHistory)
			{
				// Returns the first window whose name matches, or null if none does.
				if (win.openParams.wndName.Equals(name))
				{
					return win;
				}
			}
			return null;
		}

		public void SetCurrent(EWindow win)
		{
			current = win;
		}

		public EWindow GetCurrent()
		{
			return current;
		}

		public EWindow GetWindowParent(EWindow window)
		{
			int pos = winHistory.IndexOf(window);
			if (pos > 0)
			{
				return winHistory[pos - 1];
			}
			else
			{
				return null;
			}
		}

		public bool CanGoBack()
		{
			// Looks only at the current window's name, not at the history, so any current window
			// other than the main one reports true.
			if (current.openParams.wndName != EWindow.WIDGET_MAIN_WINDOW_NAME)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		// use for mainFrame GoBack
		public void GoBack()
		{
			// Unlike back, this takes the entry directly below current without skipping hidden
			// windows, and it uses the current window's own animation.
			int pos = winHistory.IndexOf(current);
			if (pos > 0)
			{
				EWindow oldWin = winHistory[pos];
				EWindow prevWin = winHistory[pos-1];
				AnimalHelper.start(oldWin, prevWin, oldWin.openParams.aniID, oldWin.openParams.aniDuration, backCallback);
			}
		}

		internal void ShowAfterPreLoaded(EWindow win)
		{
			int aniId = win.openParams.aniID;
			int aniDuration = win.openParams.aniDuration;
			// Uses openNewCallback, so showing a preloaded window discards any forward history
			// above the current one.
			AnimalHelper.start(current, win, aniId, aniDuration, openNewCallback);
		}

		internal EWindow[] GetAllWindows()
		{
			// Returns a new array, so later changes to the history do not change its length or
			// order.
			EWindow[] winArr=new EWindow[winHistory.Count];
			winHistory.CopyTo(winArr);
			return winArr;
		}
	}
}
