/*
 * Tests that ServerParams.FromJson keeps the fields it is given, and that it falls back to delay
 * 5, Uncnow content and the Low model when fields are missing.
 */
namespace OBTAVEL.ADS.TargetAd.Tests
{
	using Xunit;

	public class ServerParamsTests
	{
		[Fact]
		public void FromJsonKeepsSetFieldsAndFallsBackToDefaults()
		{
			var set = ServerParams.FromJson("{\"model\":2,\"delay\":9,\"group\":\"extra\"}");
			Assert.Equal(ModelType.High, set.model);
			Assert.Equal(9, set.delay);
			Assert.Equal("extra", set.group);
			Assert.Equal(AdContent.Uncnow, set.content);

			// Empty, null and malformed JSON all give the defaults instead of throwing.
			foreach (var data in new[] { "", null, "{broken" })
			{
				var value = ServerParams.FromJson(data);
				Assert.Equal(5, value.delay);
				Assert.Equal(AdContent.Uncnow, value.content);
				Assert.Equal(ModelType.Low, value.model);
			}
		}
	}
}
