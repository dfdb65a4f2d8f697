namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Media.Media3D;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// How a game's 3D box model is drawn: its model type, forced colours and size, full scan images, and
    /// on which sides the clear logo and the spine image are drawn with which rotation.
    /// The sides are kept as "left,top,right,bottom" lists of rotations in degrees; an empty entry is a side left blank.
    /// Saved with the game as plain XML elements (written by hand, so reading the library never needs the WPF
    /// assembly that <see cref="Vector3D"/> lives in).
    /// </summary>
    public class ModelSettings : IXmlSerializable
    {
        private static readonly string[] Sides = { "Left", "Top", "Right", "Bottom" };

        // The size is kept as plain numbers: a Vector3D field would tie loading this class to PresentationCore.
        private bool m_HasModelSize;
        private double m_SizeX;
        private double m_SizeY;
        private double m_SizeZ;

        /// <summary>The <see cref="Data.ModelType.Name"/> of the model.</summary>
        public string ModelType { get; set; }

        public Color? CoverColor { get; set; }
        public Color? CaseColor { get; set; }

        public Vector3D? ModelSize
        {
            get => m_HasModelSize ? new Vector3D(m_SizeX, m_SizeY, m_SizeZ) : (Vector3D?)null;
            set
            {
                m_HasModelSize = value.HasValue;
                m_SizeX = value?.X ?? 0;
                m_SizeY = value?.Y ?? 0;
                m_SizeZ = value?.Z ?? 0;
            }
        }

        public string LogoRotation { get; set; }
        public string SpineRotation { get; set; }
        public bool UseFullScanImages { get; set; }
        public bool FullScanIsLandscape { get; set; }
        public double FullImageSpineWidth { get; set; }
        public string LogoFont { get; set; }
        public bool FrontSpineIsClear { get; set; }
        public string FrontSpineImage { get; set; }

        /// <summary>Whether the clear logo is drawn on the given side ("Left", "Top", "Right", "Bottom"), and its rotation.</summary>
        public bool ShouldDrawLogo(string side, out int rotation) => ShouldDraw(LogoRotation, side, out rotation);

        /// <summary>Whether the spine image is drawn on the given side ("Left", "Top", "Right", "Bottom"), and its rotation.</summary>
        public bool ShouldDrawSpine(string side, out int rotation) => ShouldDraw(SpineRotation, side, out rotation);

        private static bool ShouldDraw(string rotations, string side, out int rotation)
        {
            rotation = 0;
            var index = Array.FindIndex(Sides, s => string.Equals(s, side, StringComparison.OrdinalIgnoreCase));
            var entries = (rotations ?? string.Empty).Split(',');
            if (index < 0 || index >= entries.Length || string.IsNullOrWhiteSpace(entries[index]))
            {
                return false;
            }

            return int.TryParse(entries[index].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out rotation);
        }

        #region XML

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            void Write(string name, string value)
            {
                if (value != null)
                {
                    writer.WriteElementString(name, value);
                }
            }

            Write(nameof(ModelType), ModelType);
            Write(nameof(CoverColor), ColorToText(CoverColor));
            Write(nameof(CaseColor), ColorToText(CaseColor));
            if (m_HasModelSize)
            {
                Write(nameof(ModelSize), string.Join(",", XmlConvert.ToString(m_SizeX), XmlConvert.ToString(m_SizeY), XmlConvert.ToString(m_SizeZ)));
            }

            Write(nameof(LogoRotation), LogoRotation);
            Write(nameof(SpineRotation), SpineRotation);
            Write(nameof(UseFullScanImages), XmlConvert.ToString(UseFullScanImages));
            Write(nameof(FullScanIsLandscape), XmlConvert.ToString(FullScanIsLandscape));
            Write(nameof(FullImageSpineWidth), XmlConvert.ToString(FullImageSpineWidth));
            Write(nameof(LogoFont), LogoFont);
            Write(nameof(FrontSpineIsClear), XmlConvert.ToString(FrontSpineIsClear));
            Write(nameof(FrontSpineImage), FrontSpineImage);
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
            {
                return;
            }

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                var name = reader.LocalName;
                var value = reader.ReadElementContentAsString();
                switch (name)
                {
                    case nameof(ModelType): ModelType = value; break;
                    case nameof(CoverColor): CoverColor = TextToColor(value); break;
                    case nameof(CaseColor): CaseColor = TextToColor(value); break;
                    case nameof(ModelSize): ReadSize(value); break;
                    case nameof(LogoRotation): LogoRotation = value; break;
                    case nameof(SpineRotation): SpineRotation = value; break;
                    case nameof(UseFullScanImages): UseFullScanImages = ReadBool(value); break;
                    case nameof(FullScanIsLandscape): FullScanIsLandscape = ReadBool(value); break;
                    case nameof(FullImageSpineWidth): FullImageSpineWidth = ReadDouble(value) ?? 0; break;
                    case nameof(LogoFont): LogoFont = value; break;
                    case nameof(FrontSpineIsClear): FrontSpineIsClear = ReadBool(value); break;
                    case nameof(FrontSpineImage): FrontSpineImage = value; break;
                }
            }

            reader.ReadEndElement();
        }

        private void ReadSize(string text)
        {
            var parts = text.Split(',');
            var x = parts.Length == 3 ? ReadDouble(parts[0]) : null;
            var y = parts.Length == 3 ? ReadDouble(parts[1]) : null;
            var z = parts.Length == 3 ? ReadDouble(parts[2]) : null;
            m_HasModelSize = x.HasValue && y.HasValue && z.HasValue;
            m_SizeX = x ?? 0;
            m_SizeY = y ?? 0;
            m_SizeZ = z ?? 0;
        }

        private static bool ReadBool(string text) => bool.TryParse(text.Trim(), out var value) ? value : text.Trim() == "1";

        private static double? ReadDouble(string text) =>
            double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (double?)null;

        private static string ColorToText(Color? color) =>
            color is Color c ? ColorTranslator.ToHtml(Color.FromArgb(c.R, c.G, c.B)) : null;

        private static Color? TextToColor(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            try
            {
                var color = ColorTranslator.FromHtml(text.Trim());
                return Color.FromArgb(color.R, color.G, color.B);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
