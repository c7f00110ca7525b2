/*
 * Builds a plane from three points as a unit normal and a constant, so every point p on it
 * satisfies dot(normal, p) + constant = 0.
 */
using System;
using Silk.NET.Maths;

namespace WatchfulModels.Utilities.LoranCFunctions;

public class WPlane
{
    public bool IsValid { get; set; } = true;
    public double _constant = 0.0;
    public Vector3D<double> _normal = new Vector3D<double>(1.0, 0.0, 0.0);

    public WPlane(Vector3D<double> v1, Vector3D<double> v2, Vector3D<double> v3)
    {
        CreateFromVertices(v1, v2, v3);
    }

    private void CreateFromVertices(Vector3D<double> v1, Vector3D<double> v2, Vector3D<double> v3)
    {
        _normal = Vector3D.Cross(v2 - v1, v3 - v1);
        double tolerance = Double.Epsilon;

        // Double.Epsilon is the smallest positive double, so only an exactly zero cross product,
        // from collinear or coincident points, marks the plane invalid; the normal then stays
        // zero.
        if (_normal.Length > tolerance)
        {
            _normal *= 1.0 / _normal.Length;
            _constant = -Vector3D.Dot(_normal, v1);
        }
        else
        {
            IsValid = false;
        }
    }
}
