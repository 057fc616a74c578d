/*
 * Shared constants: the point sizes for the timeline header, row header and default fonts, all
 * 8.25, and the ShowWelcome setting name.
 */
using System;

namespace Alvovio.VPro.VProUI
{
    public class VProConsts
    {
        public const float FONT_SIZE_TIMELINE_HEADER = 8.25f;
        public const float FONT_SIZE_TIMELINE_ROWHEADER = 8.25f;
        public const float FONT_SIZE_TIMELINE_DEFAULT = 8.25f;

        public const string SETTING_SHOW_WELCOME = "ShowWelcome";
    }
}
