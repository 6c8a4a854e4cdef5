namespace TelmeTia.Utilities.Dialog
{
    /// <summary>
    /// Reports the dialog type, the pressed button's index and the typed text.
    /// </summary>
    public delegate void DialogCallBack(int type, int buttonIndex, string text);

    /// <summary>
    /// The dialog types, by the values of DialogArgs' types.
    /// </summary>
    public static class DialogType
    {
        public const int AlertDialog = DialogArgs.DialogType_Alert;
        public const int ConfirmDialog = DialogArgs.DialogType_Confirm;
        public const int PromptDialog = DialogArgs.DialogType_Prompt;
        public const int Sheet = DialogArgs.DialogType_ActionSheet;

        public const int DIALOG_TYPE_ALERT = AlertDialog;
        public const int DIALOG_TYPE_CONFIRM = ConfirmDialog;
        public const int DIALOG_TYPE_PROMPT = PromptDialog;
        public const int DIALOG_TYPE_ACTION = Sheet;
    }

    /// <summary>
    /// Settings for one alert, confirm, prompt, action-sheet or toast dialog.
    /// </summary>
    public class DialogArgs
    {
		public const int DialogType_Alert = 0; //警告
		public const int DialogType_Confirm = 1; //确认
		public const int DialogType_Prompt = 2; //输入
        public const int DialogType_ActionSheet = 3; //标签页
        public const int DialogType_Toast = 4; //Toast

		/// <summary>
		/// Holds one of the DialogType_ constants above.
		/// </summary>
		public int type; //0对话框1确认2输入
		public string title;
		public string message;
		public string inputText;
		public string[] buttonLabel;
		/// <summary>
		/// Label of the cancel button.
		/// </summary>
		public string buttonCancel; //取消按钮
   }
}
