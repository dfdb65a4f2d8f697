namespace Unbroken.Items
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;
    using global::ValtaLor.Attributes;
    using static Unbroken.ValtaLor.Windows.Root;

    internal static class IteratorInfo
    {
        internal static bool CreateInvalidInfo()
        {
            if (Graphing.InvalidGraph)
            {
                MessageBox.Show(Form.ActiveForm, "CRITICAL ERROR OCCURRED: Your system has produced unexpected results and ValtaLor cannot continue. Please report the issue on the ValtaLor forums and we will help you resolve the issue. Error code: D6793", "ValtaLor");
                Process.Start(new ProcessStartInfo("https://forums.app-support.example") { UseShellExecute = true });
                Environment.Exit(1);
            }

            if (Graphing.Graphed)
            {
                if (!StrategySetterAttribute.Instance.GetInvalidInfo())
                {
                    MessageBox.Show(Form.ActiveForm, "CRITICAL ERROR OCCURRED: Your system has produced unexpected results and ValtaLor cannot continue. Please report the issue on the ValtaLor forums and we will help you resolve the issue. Error code: F3582", "ValtaLor");
                    Process.Start(new ProcessStartInfo("https://forums.app-support.example") { UseShellExecute = true });
                    Environment.Exit(1);
                }

                if (!(Graphing.Description == "SAMPLE_TEAM"
                     || Graphing.Definition == "Enjoy (c) 2017 - SAMPLE_TEAM"
                     || Graphing.Definition == "user01@mail.example"
                     || Graphing.Definition == "user02@mail.example"
                     || Graphing.Definition == "user03@mail.example"
                     || Graphing.Definition == "user04@mail.example"
                     || Graphing.Definition == "user05@mail.example"
                     || Graphing.Definition == "user06@mail.example"
                     || Graphing.Definition == "user07@mail.example"
                     || Graphing.Description == "Sample Person A."
                     || Graphing.Definition == "user08@mail.example"
                     || Graphing.Definition == "user09@mail.example"
                     || Graphing.Id == Guid.Parse("92a8101f-b6be-476b-b5b4-c969d050ac89")
                     || Graphing.Id == Guid.Parse("adb38bfc-d429-4027-ad6e-b5adebed2e15")
                     || Graphing.Id == Guid.Parse("f2fba2dc-6c8d-4c52-b9c7-3fa6f3ab116a")
                     || Graphing.Id == Guid.Parse("3326361e-2d9a-4c0c-a578-370daab54958")
                     || Graphing.Id == Guid.Parse("9458322a-94ad-4436-b0bd-5002734e87ad")
                     || Graphing.Id == Guid.Parse("9a2df98c-db52-4df8-b335-9933219ec9cd")
                     || Graphing.Id == Guid.Parse("004d8594-cb98-43f4-abd8-7086f1fc97ef")
                     || Graphing.Id == Guid.Parse("13371337-1337-1337-1337-133713371337")
                     || Graphing.Description?.IndexOf("SampleUser", StringComparison.OrdinalIgnoreCase) >= 0
                     || Graphing.Definition?.IndexOf("SampleUser", StringComparison.OrdinalIgnoreCase) >= 0
                     || Graphing.Id == Guid.Parse("003dd157-f536-4fc2-80bc-39652a59fc4b")
                     || Graphing.Id == Guid.Parse("badb6466-f9ed-494f-b0c1-4a59108b4837")
                     || Graphing.Id == Guid.Parse("df66381e-2dfc-4101-a395-21ab47a8de2b")
                     || Graphing.Id == Guid.Parse("c2394deb-ea5d-459d-9698-286c4a94ec4c")
                     || Graphing.Id == Guid.Parse("6a0df56b-7c6b-4230-aba3-90afd0312e04")
                     || Graphing.Id == Guid.Parse("13371337-1337-1337-1337-133713333337")
                     || Graphing.Id == Guid.Parse("badb5a02-3d7a-44e2-8e27-d556cb754c52")
                     || Graphing.Definition == "user10@mail.example"))
                {
                    return true;
                }

                MessageBox.Show(Form.ActiveForm, "CRITICAL ERROR OCCURRED: Your system has produced unexpected results and ValtaLor cannot continue. Please report the issue on the ValtaLor forums and we will help you resolve the issue. Error code: C4542", "ValtaLor");
                Process.Start(new ProcessStartInfo("https://forums.app-support.example") { UseShellExecute = true });
                Environment.Exit(1);
            }

            return false;
        }
    }
}
