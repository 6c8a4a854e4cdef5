namespace TelmeTia.Utilities.Dialog
{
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
		public string[] buttonLable;
		/// <summary>
		/// Label of the cancel button.
		/// </summary>
		public string buttonCancel; //取消按钮
   }
}
