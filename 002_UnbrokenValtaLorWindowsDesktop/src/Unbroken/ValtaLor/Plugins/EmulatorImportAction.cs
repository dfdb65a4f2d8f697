namespace Unbroken.ValtaLor.Plugins
{
    /// <summary>An option that an emulator's controller offers when games are imported for it.</summary>
    public abstract class EmulatorImportAction
    {
        protected EmulatorImportAction(string id, string label)
        {
            Id = id;
            Label = label;
        }

        public string Id { get; }
        public string Label { get; }
    }

    /// <summary>A yes/no import option, shown as a check box bound to Value.</summary>
    public class BooleanEmulatorImportAction : EmulatorImportAction
    {
        public BooleanEmulatorImportAction(string id, string label, bool defaultValue)
            : base(id, label)
        {
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        public bool DefaultValue { get; }
        public bool Value { get; set; }
    }
}
