using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop;

/// <summary>
/// The 3D preview of a game's box model in the add/edit game and platform dialogs: a block of the model's size
/// (the settings' size, or the model type's usual proportions), the game's front box image on the front, its back
/// image on the back, and the case colour on the other sides. Turned a little so the spine shows.
/// </summary>
public class FlowModel : Viewport3D
{
	private const double TurnDegrees = 25;

	public FlowModel()
	{
		Camera = new PerspectiveCamera(new Point3D(0, 0, 4.2), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 40);
	}

	/// <summary>The size (width, height, depth) used when the settings give none.</summary>
	public static Vector3D DefaultSize(string modelType)
	{
		switch (modelType)
		{
			case "DvdCase":
				return new Vector3D(1.35, 1.9, 0.14);
			case "JewelCase":
				return new Vector3D(1.42, 1.25, 0.1);
			case "LongJewelCase":
				return new Vector3D(1.42, 2.8, 0.1);
			default:
				return new Vector3D(1.4, 1.9, 0.35);
		}
	}

	/// <summary>Rebuilds the model for the game with the given settings (null settings: a plain box).</summary>
	public void RedrawModel(Game game, ModelSettings settings)
	{
		var size = settings?.ModelSize ?? DefaultSize(settings?.ModelType);
		var largest = Math.Max(size.X, Math.Max(size.Y, size.Z));
		if (largest <= 0)
		{
			size = DefaultSize(null);
			largest = size.Y;
		}

		var scale = 1.9 / largest;
		double x = size.X * scale / 2, y = size.Y * scale / 2, z = size.Z * scale / 2;
		var caseBrush = new SolidColorBrush(ToMediaColor(settings?.CaseColor) ?? Colors.DimGray);
		var coverBrush = ToMediaColor(settings?.CoverColor) is Color cover ? new SolidColorBrush(cover) : (Brush)caseBrush;
		var front = ImageBrush(game?.GetActualFrontImages().FirstOrDefault()) ?? coverBrush;
		var back = ImageBrush(game?.GetActualBackImages().FirstOrDefault()) ?? coverBrush;

		var group = new Model3DGroup();
		group.Children.Add(new AmbientLight(Color.FromRgb(90, 90, 90)));
		group.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-0.4, -0.3, -1)));
		group.Children.Add(Face(new Point3D(-x, -y, z), new Point3D(x, -y, z), new Point3D(x, y, z), new Point3D(-x, y, z), front));
		group.Children.Add(Face(new Point3D(x, -y, -z), new Point3D(-x, -y, -z), new Point3D(-x, y, -z), new Point3D(x, y, -z), back));
		group.Children.Add(Face(new Point3D(-x, -y, -z), new Point3D(-x, -y, z), new Point3D(-x, y, z), new Point3D(-x, y, -z), caseBrush));
		group.Children.Add(Face(new Point3D(x, -y, z), new Point3D(x, -y, -z), new Point3D(x, y, -z), new Point3D(x, y, z), caseBrush));
		group.Children.Add(Face(new Point3D(-x, y, z), new Point3D(x, y, z), new Point3D(x, y, -z), new Point3D(-x, y, -z), caseBrush));
		group.Children.Add(Face(new Point3D(-x, -y, -z), new Point3D(x, -y, -z), new Point3D(x, -y, z), new Point3D(-x, -y, z), caseBrush));
		group.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), TurnDegrees));

		Children.Clear();
		Children.Add(new ModelVisual3D { Content = group });
	}

	private static GeometryModel3D Face(Point3D bottomLeft, Point3D bottomRight, Point3D topRight, Point3D topLeft, Brush brush)
	{
		var mesh = new MeshGeometry3D
		{
			Positions = new Point3DCollection { bottomLeft, bottomRight, topRight, topLeft },
			TextureCoordinates = new PointCollection { new System.Windows.Point(0, 1), new System.Windows.Point(1, 1), new System.Windows.Point(1, 0), new System.Windows.Point(0, 0) },
			TriangleIndices = new Int32Collection { 0, 1, 2, 0, 2, 3 },
		};
		return new GeometryModel3D(mesh, new DiffuseMaterial(brush));
	}

	private static Brush ImageBrush(string path)
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return null;
		}

		try
		{
			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.UriSource = new Uri(path, UriKind.Absolute);
			image.EndInit();
			image.Freeze();
			return new ImageBrush(image);
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static Color? ToMediaColor(System.Drawing.Color? color) =>
		color is System.Drawing.Color c ? Color.FromArgb(c.A, c.R, c.G, c.B) : (Color?)null;
}
