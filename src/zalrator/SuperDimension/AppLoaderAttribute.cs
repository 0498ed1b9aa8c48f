using System;

namespace zalrator.SuperDimension
{
    /// <summary>
    /// Attribute identify external command to load
    /// </summary>
    class AppLoaderAttribute : Attribute
    {
    }
}
