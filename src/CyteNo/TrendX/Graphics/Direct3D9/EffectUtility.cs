/*
 * Creates a Direct3D 9 effect from a resource embedded in the assembly of the given type, handing
 * its stream to Effect.Create.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CyteNo.TrendX.Graphics.Direct3D9.Interop;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public static class EffectUtility
    {
        private const FxFlags defaultFlags = FxFlags.NotCloneable | FxFlags.LargeAddressAware;

        public static Effect CreateEffect(
            this Device device,
            Type type,
            string path,
            FxFlags fxFlags = defaultFlags)
        {
            var assembly = type.Assembly;

            // Prefixes the assembly name, so path "Fx.Blur.fx" in assembly A becomes
            // "A.Fx.Blur.fx".
            path = assembly.GetName().Name + '.' + path;

            using(var stream = assembly.GetManifestResourceStream(path))
            {
                return Effect.Create(device, stream, fxFlags);
            }
        }
    }
}
