// A stand-in for the Windows API Code Pack DirectX library (Direct3D feature levels): the values
// are the Direct3D ones, under each name that the callers use.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D
{
	public enum FeatureLevel
	{
		Default = 0,
		NineOne = 0x9100, Level_9_1 = NineOne,
		NineTwo = 0x9200, Level_9_2 = NineTwo,
		NineThree = 0x9300, Level_9_3 = NineThree,
		Ten = 0xa000, TenPointZero = Ten, Level_10_0 = Ten,
		TenOne = 0xa100, TenPointOne = TenOne, Level_10_1 = TenOne,
		Eleven = 0xb000, Level_11_0 = Eleven, Feature_11_0 = Eleven,
		Level_11_1 = 0xb100,
	}
}
