namespace ZenlaDor.Models
{
	/// <summary>
	/// Una fila de la lista de recomendaciones.
	/// </summary>
	public class RecommendationTestModel
	{
		public int ID { get; set; }

		public string TitleRecomm { get; set; }

		public string DescriptionRecomm { get; set; }
	}
}
