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

            if (E.G9 == ProcessType.Fc)
            {
                Values.A0 = 0;
                Values.A1 = E.G17;
                Values.A2 = false;
                Values.A3 = false;
                Values.A4 = false;
                Values.A5 = false;
                Values.A6 = true;
            }
            else
            {
                Values.A0 = input.J1;
                Values.A1 = input.J3;
                Values.A2 = input.J4;
                Values.A3 = input.J5;
                Values.A4 = input.J6;
                Values.A5 = input.J7;
                Values.A6 = input.J8;
            }

            DisplayOptions.BgImg = Values.A1;
            DisplayOptions.Link = Values.A2;
            DisplayOptions.Font = Values.A4;
        }

        internal static StyleValues Settings => Values;
    }
}
