/*
 * Tests whether two unit vectors lie along one line, pointing either way.
 */
using Autodesk.Revit.ApplicationServices;
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Extension MathUtils
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// Determines whether the vectors are parallel.
        /// </summary>
        public static bool Parallel(this XYZ a, XYZ b)
        {
            // (1,0,0) with (-1,0,0) gives |−1| = 1, so opposite directions also count as parallel.
            return Math.Abs(a.DotProduct(b)) >= (1 - Application.MinimumThickness);
        }
    }
}
