using System.IO;
using CyteNo.TrendX.DataConverter;
using Xunit;

namespace CyteNo.TrendX.Tests.DataConverter
{
	public class ConverterParametersTests
	{
		[Fact]
		public void MapAddTakesTheKeyAfterTheHighestAndMissingKeysReadAsNull()
		{
			var map = new dcLayerMap();
			map.Add(7u, new dcLayerItem());
			Assert.Equal(8u, map.Add(new dcLayerItem()));
			Assert.Null(map[3u]);
		}

		[Fact]
		public void DashStyleLengthDoublesAnOddPattern()
		{
			Assert.Equal(3.0, dcPenDashStyleItem.GetDashStyleLength(new double[] { 1, 2 }));
			Assert.Equal(12.0, dcPenDashStyleItem.GetDashStyleLength(new double[] { 1, 2, 3 }));
			Assert.Equal(0.0, dcPenDashStyleItem.GetDashStyleLength(null));
		}

		[Fact]
		public void ModelIndexesEachTableBySortedKey()
		{
			dcModel model = ConverterTestModel.NewModel();
			model.LayerMap.Add(10u, new dcLayerItem());
			model.LayerMap.Add(3u, new dcLayerItem());
			var parameters = new ConverterParameters { Model = model };
			Assert.Equal(0u, parameters.LayersIndex[3u]);
			Assert.Equal(1u, parameters.LayersIndex[10u]);
		}

		[Fact]
		public void LayerRelationshipsPackSixteenLayersAGroupAndClampTheLastGroup()
		{
			var parameters = new ConverterParameters();
			parameters.PlaceInTheLayerRelationships(5u, 0x2B);
			parameters.PlaceInTheLayerRelationships(6u, 0x1F3);
			Assert.Equal((ushort)11, parameters.LayerGroups[2].LayerAlign[5u]);
			Assert.Equal((ushort)3, parameters.LayerGroups[15].LayerAlign[6u]);
		}

		[Fact]
		public void ImageFileNameResolvesInTheFolderOfTheBasePath()
		{
			string folder = Path.Combine(Path.GetTempPath(), "drawings");
			var image = new ConverterImageInfo { Path = "photo.bmp" };
			Assert.Equal(Path.Combine(folder, "photo.bmp"), image.AbsolutePath(Path.Combine(folder, "plan.jww")));
			image.Path = Path.Combine("images", "photo.bmp");
			Assert.Equal(Path.Combine(folder, "images", "photo.bmp"), image.AbsolutePath(Path.Combine(folder, "plan.jww")));
		}
	}
}
