namespace ZenlaDor.Models
{
	/// <summary>
	/// Un aviso de la lista de avisos.
	/// </summary>
	public class NoticeModel
	{
		public string id { get; set; }

		public string TitleNotice { get; set; }

		public string ShortMessage { get; set; }

		public string Description { get; set; }

		public string Institution { get; set; }

		public string ImageNotice { get; set; }
	}
}
