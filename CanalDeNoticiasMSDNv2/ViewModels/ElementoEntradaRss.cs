namespace CanalDeNoticiasMSDNv2.ViewModels
{
	#region using directives

	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	#endregion

	/// <summary>
	/// Clase usada para contener los datos de la entrada de una noticia o un artículo en el feed RSS
	/// </summary>
	public class ElementoEntradaRss
	{
		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; set; }

		/// <summary>
		/// Gets the link.
		/// </summary>
		/// <value>The link.</value>
		public string Link { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; set; }

		/// <summary>
		/// Gets the elements.
		/// </summary>
		/// <param name="response">The response.</param>
		/// <returns></returns>
		public static List<ElementoEntradaRss> GetElements(string response)
		{
			// The items of an RSS 2.0 channel, in feed order.
			return XElement.Parse(response).Descendants("channel").Elements("item").Select(item => new ElementoEntradaRss()
			{
				Title = item.Element("title").Value,
				Link = item.Element("link").Value,
				Description = item.Element("description").Value
			}).ToList();
		}
	}
}
