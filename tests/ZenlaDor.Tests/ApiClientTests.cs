using System.Linq;
using Xunit;
using ZenlaDor.Services;

namespace ZenlaDor.Tests
{
    public class ApiClientTests : AppTest
    {
        [Fact]
        public void ReadsSnakeCaseAlert()
        {
            AppCommonData.UrlMiratixApi = ApiUrl;
            var alert = new MiratixApiClient().GetAlert(8).Result;
            Assert.Equal(new System.DateTime(2026, 11, 18), alert.AlertDate);
            Assert.Equal("/uploads/alerts/8.png", alert.Image);
            Assert.Equal("Vaguada frontal del norte", alert.Event.Name);
            Assert.Equal("Vaguada frontal", alert.Event.EventTypes.Name);
            Assert.Equal(11, alert.Event.event_type_id);
            Assert.Equal(new[] { "18 amarillo", "15 amarillo", "14 verde", "20 verde", "9 verde" },
                alert.alert_provinces.Select(p => p.province_id + " " + p.alert_level));
        }

        [Fact]
        public void FailuresReachTheCallersAsTheyCheckThem()
        {
            AppCommonData.UrlMiratixApi = ApiUrl;
            var client = new MiratixApiClient();
            Assert.Null(client.GetAlert(99).Result);
            Assert.Contains("ya está registrado", client.PostForm("{\"user\":{\"email\":\"ana@example.com\"}}", "/signup").Result);
            Assert.Equal("", AppCommonData.response_code);
            Assert.Contains("\"auth_token\"", client.PostForm("{\"user\":{\"email\":\"eva@example.com\",\"province_id\":2}}", "/signup").Result);
            Assert.Equal("201", AppCommonData.response_code);
            AppCommonData.UrlMiratixApi = "http://127.0.0.1:1";
            Assert.Null(client.GetLastAlert().Result);
            Assert.Null(client.GetRecommendations().Result);
            Assert.Equal("", client.Get("/tips").Result);
        }
    }
}
