/*
 * Builds the style options for a run from the input, or from fixed values in mode Fc, and derives
 * display options from them. LoadSettings first resets Values and both option models to fresh
 * defaults, and keeps those defaults unless input is present and the Gv checks pass.
 */
using System;
using System.Linq;
using Tool.Models;

namespace Tool.Common
{
    internal class ThemeSettingsHolder
    {
        private static StyleValues Values { get; set; }
        internal static DisplayOptionsModel DisplayOptions { get; set; }
        internal static DisplayOptionsModel PreviousDisplayOptions { get; set; }

        internal static void LoadSettings(ProcessingInput input)
        {
            Values = new StyleValues();
            DisplayOptions = new DisplayOptionsModel();
            PreviousDisplayOptions = new DisplayOptionsModel();
            if (input == null) { return; }
            // Values are filled only when Gv.A10 equals Ns.I, Gv.A15 is false, and one character
            // of a Gv.A8 entry matches one character of an Id from Gv.A9 after ordering.
            if (Gv.A10 == Ns.I)
            {
                if (Gv.A15) { return; }

                var codes = Gv.A8;
                var items = Gv.A9.OrderBy(p => p.Id.ToSqlGui()).ToList();
                if (!(codes[Ns.W + Ns.E].Substring(Ns.U, Ns.I) == items[Ns.W].Id.ToString().Substring(Ns.P, Ns.I))) { return; }
            }
            else
            {
                return;
            }

            // Mode Fc ignores the J fields: pictures only, background images from RunSettings, and
            // a depth of 0.
            if (RunSettings.Mode == ProcessType.Fc)
            {
                Values.PictureDepth = 0;
                Values.BgImgs = RunSettings.ImagesTakeBgImgs;
                Values.StyleSheets = false;
                Values.Scripts = false;
                Values.Fonts = false;
                Values.Flash = false;
                Values.Pictures = true;
            }
            else
            {
                Values.PictureDepth = input.J1;
                Values.BgImgs = input.J3;
                Values.StyleSheets = input.J4;
                Values.Scripts = input.J5;
                Values.Fonts = input.J6;
                Values.Flash = input.J7;
                Values.Pictures = input.J8;
            }

            // Only three display flags are derived, and PreviousDisplayOptions stays at its fresh
            // default here.
            DisplayOptions.BgImg = Values.BgImgs;
            DisplayOptions.Link = Values.StyleSheets;
            DisplayOptions.Font = Values.Fonts;
        }

        internal static StyleValues Settings => Values;
    }
}
