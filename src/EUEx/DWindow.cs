/*
 * Plain data holders with public fields and no logic, each grouping the values for one kind of
 * open request. Nothing here validates or defaults them, so every field stays null or zero until a
 * caller sets it.
 */
namespace TelmeTia.EUEx
{
    public class EWindowOpenParams
    {
        public string wndName;
        public int dataType;
        public string data;
        public int aniID;
        public int width;
        public int height;
        public int flag;
        public int aniDuration;
    }

    public class EPopOverOpenParams
    {
        public string name;
        public int dataType;
        public string url;
        public string data;
        public int width;
        public int height;
        public int flag;
        public int x;
        public int y;
        public int fontSize;
    }

    /// <summary>
    /// Has the same fields in the same order as EPopOverOpenParams but is a separate type, so one
    /// cannot be passed where the other is expected without copying the values across.
    /// </summary>
    public class ESlibingOpenParams
    {
        public string name;
        public int dataType;
        public string url;
        public string data;
        public int width;
        public int height;
        public int flag;
        public int x;
        public int y;
        public int fontSize;
    }

    /// <summary>
    /// Carries only a URL and a flag, unlike the other request types here.
    /// </summary>
    public class EAdOpenParams
    {
        public string url;
        public int flag;
    }
}
