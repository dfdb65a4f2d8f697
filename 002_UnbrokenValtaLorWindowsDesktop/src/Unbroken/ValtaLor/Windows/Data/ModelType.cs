namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Linq;

    /// <summary>
    /// A kind of 3D box model a game can be drawn as. <see cref="Name"/> is what a <see cref="ModelSettings"/> stores.
    /// </summary>
    public sealed class ModelType
    {
        public static readonly ModelType Box = new ModelType("Box", "Box");
        public static readonly ModelType DvdCase = new ModelType("DvdCase", "DVD Case");
        public static readonly ModelType JewelCase = new ModelType("JewelCase", "Jewel Case");
        public static readonly ModelType LongJewelCase = new ModelType("LongJewelCase", "Long Jewel Case");

        public static readonly ModelType[] All = { Box, DvdCase, JewelCase, LongJewelCase };

        private ModelType(string name, string displayString)
        {
            Name = name;
            DisplayString = displayString;
        }

        public string Name { get; }
        public string DisplayString { get; }

        /// <summary>The model type stored under the given name, or null.</summary>
        public static ModelType FromName(string name) =>
            All.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));

        public override string ToString() => DisplayString;
    }
}
