/*
 * Loads compiled shaders, effects and textures from resources embedded in the assembly of a given
 * type and passes the stream to the Direct3D device, disposing the stream once the object is
 * created. One vertex shader overload also returns the raw bytecode, which CreateInputLayout
 * accepts as the input signature by pinning the array and passing its address and length.
 */
using System;
using System.IO;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    public static class ShaderUtility
    {
        static Stream _getStream(Type type, string path)
        {
            var assy = type.Assembly;
            // Resource names are prefixed with the assembly's simple name and a dot; for assembly
            // A and path Shaders.x the stream looked up is A.Shaders.x.
            path = assy.GetName().Name + '.' + path;

            return assy.GetManifestResourceStream(path);
        }

        public static VertexShader CreateVertexShader(this D3DDevice device, Type type,
            string path, out byte[] bytecode)
        {
            using (var s = _getStream(type, path))
            {
                var reader = new BinaryReader(s);

                // Reads the whole stream into bytecode, then rewinds to 0 so CreateVertexShader
                // reads from the start and not from the end.
                bytecode = reader.ReadBytes((int)s.Length);
                s.Position = 0;

                return device.CreateVertexShader(s);
            }
        }
        public static VertexShader CreateVertexShader(this D3DDevice device, Type type, string path)
        {
            using (var s = _getStream(type, path))
            {
                return device.CreateVertexShader(s);
            }
        }
        public static GeometryShader CreateGeometryShader(this D3DDevice device, Type type, string path)
        {
            using (var s = _getStream(type, path))
            {
                return device.CreateGeometryShader(s);
            }
        }
        public static PixelShader CreatePixelShader(this D3DDevice device, Type type, string path)
        {
            using (var s = _getStream(type, path))
            {
                return device.CreatePixelShader(s);
            }
        }
        public static Effect CreateEffect(this D3DDevice device, Type type, string path,
            EffectFlags fxFlags = EffectFlags.None)
        {
            using (var s = _getStream(type, path))
            {
                return Effect.Create(device, s, fxFlags);
            }
        }

        public static ShaderResourceView CreateShaderResourceView(this D3DDevice device,
            Type type, string path, ImageLoadInformation loadInfo = null)
        {
            using (var s = _getStream(type, path))
            {
                return ShaderResourceViewFactory.CreateFromStream(device, s, loadInfo);
            }
        }

        public static InputLayout CreateInputLayout(this D3DDevice device,
            System.Collections.Generic.IEnumerable<InputElementDescription> inputElementDescriptions,
            byte[] shaderBytecodeWithInputSignature)
        {
            var arr = shaderBytecodeWithInputSignature;
            // Pinning keeps the array in place while the device reads it; the handle is freed in
            // finally whether or not creation throws.
            var data = System.Runtime.InteropServices.GCHandle.Alloc(arr,
                    System.Runtime.InteropServices.GCHandleType.Pinned);

            try
            {
                var ptr = data.AddrOfPinnedObject();
                var length = (uint)arr.Length;

                return device.CreateInputLayout(inputElementDescriptions,
                    ptr, length);
            }
            finally
            {
                data.Free();
            }
        }
    }
}
