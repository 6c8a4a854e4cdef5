/*
 * Gathers the opening settings of ads, pop-overs, sibling frames and windows into one flat record
 * for a frame control. Each constructor copies the fields its argument type carries, and fills the
 * rest with fixed defaults such as zero animation. The type field holds one of the
 * FrameControl_Type constants or a caller-supplied type.
 */
using TelmeTia.Platform;
using TelmeTia.EUEx;

namespace TelmeTia.Engineer.WindowControl
{
    class Parameters
    {
        /// <summary>
        /// Frame types run from 0 to 2, which IsFrameType checks as a range. The pop-over and ad
        /// types are negative so that they fall outside that range.
        /// </summary>
        internal const int FrameControl_Type_MainFrame = 0;
        internal const int FrameControl_Type_TopFrame = 1;
        internal const int FrameControl_Type_BottomFrame = 2;
        internal const int FrameControl_Type_PopOver = -1;
        internal const int FrameControl_Type_AD = -2;

        internal int type;
        internal string name;
        internal int dataType;
        internal string url;
        internal string data;
        internal int width;
        internal int height;
        internal int x;
        internal int y;
        internal int fontSize;
        internal int flag;
        internal int aniID;
        internal int aniDuration;

        internal Parameters(EAdOpenParams args)
        {
            type = FrameControl_Type_AD;
            name = null;
            dataType = 0;
            url = args.url;
            data = null;
            // An ad spans the full phone screen width at a fixed height of 60 at the origin, and
            // takes only its url and flag from the arguments.
            width = (int)PhoneInfo.GetPhoneScreenWidth();
            height = 60;
            flag = args.flag;
            x = 0;
            y = 0;
            fontSize = 0;
            aniID = 0;
            aniDuration = 0;
        }

        internal Parameters(EPopOverOpenParams args)
        {
            type = FrameControl_Type_PopOver;
            name = args.name;
            dataType = args.dataType;
            url = args.url;
            data = args.data;
            width = args.width;
            height = args.height;
            flag = args.flag;
            x = args.x;
            y = args.y;
            fontSize = args.fontSize;
            aniID = 0;
            aniDuration = 0;
        }

        internal Parameters(ESlibingOpenParams args, int inType)
        {
            type = inType;
            name = args.name;
            dataType = args.dataType;
            url = args.url;
            data = args.data;
            width = args.width;
            height = args.height;
            flag = args.flag;
            x = args.x;
            y = args.y;
            fontSize = args.fontSize;
            // Only window parameters carry animation settings; the other constructors set both to
            // 0.
            aniID = 0;
            aniDuration = 0;
        }

        internal Parameters(EWindowOpenParams args, int inType)
        {
            type = inType;
            name = args.wndName;
            dataType = args.dataType;
            width = args.width;
            height = args.height;
            flag = args.flag;
            x = 0;
            y = 0;
            fontSize = 0;
            aniID = args.aniID;
            aniDuration = args.aniDuration;
            // A window's single data string goes to url or to data depending on dataType, and any
            // unknown dataType is treated as a url.
            if (dataType == EUExConstants.Constant_UexWindowSourceType_Url)
            {
                url = args.data;
                data = null;
            }
            else if (dataType == EUExConstants.Constant_UexWindowSourceType_Data)
            {
                url = null;
                data = args.data;
            }
            else
            {
                url = args.data;
                data = null;
            }
        }

        internal bool IsFrameType()
        {
            return (type >= FrameControl_Type_MainFrame && type <= FrameControl_Type_BottomFrame);
        }
    }
}
