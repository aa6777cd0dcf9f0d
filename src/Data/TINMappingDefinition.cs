/*
 * Holds a planar texture-mapping frame with its width, height and mapping channel, and turns it
 * into one text line and back. Deserialize reads the fields in the order Serialize writes them.
 */
using System.Globalization;
using System.Linq;
using Rhino.Geometry;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace TELSAZO.Grade.Data;

public class TINMappingDefinition
{
	public int Channel { get; set; } = 1;
	public Plane Plane { get; set; }
	public double Width { get; set; }
	public double Height { get; set; }

	/// <summary>
	/// Writes four groups separated by semicolons: origin, X axis, Y axis, then width, height and
	/// channel. Values inside a group are comma-separated, and invariant culture keeps '.' as the
	/// decimal mark.
	/// </summary>
	public string Serialize()
	{
		Point3d orig = Plane.Origin;
		Vector3d xAxis = Plane.XAxis;
		Vector3d yAxis = Plane.YAxis;
		return string.Create(CultureInfo.InvariantCulture,
		       $"{orig.X},{orig.Y},{orig.Z};" +
		       $"{xAxis.X},{xAxis.Y},{xAxis.Z};" +
		       $"{yAxis.X},{yAxis.Y},{yAxis.Z};" +
		       $"{Width},{Height},{Channel}");
	}

	/// <summary>
	/// A string that is short or malformed throws from array indexing or from double.Parse. Channel
	/// is parsed as a double and then cast to int, so any fraction is dropped.
	/// </summary>
	public static TINMappingDefinition Deserialize(string data)
	{
		string[] parts = data.Split(';');

		double[] origCoords = parts[0].Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		double[] xCoords = parts[1].Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		double[] yCoords = parts[2].Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		double[] numericalPair = parts[3].Split(',')
			.Select(s => double.Parse(s, CultureInfo.InvariantCulture))
			.ToArray();

		return new TINMappingDefinition
		{
			Plane = new Plane(
				new Point3d(origCoords[0], origCoords[1], origCoords[2]),
				new Vector3d(xCoords[0], xCoords[1], xCoords[2]),
				new Vector3d(yCoords[0], yCoords[1], yCoords[2])),
			Width = numericalPair[0],
			Height = numericalPair[1],
			Channel = (int)numericalPair[2]
		};
	}
}
