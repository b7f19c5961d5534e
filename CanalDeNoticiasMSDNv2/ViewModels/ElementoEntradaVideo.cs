namespace CanalDeNoticiasMSDNv2.ViewModels
{
	#region using directives

	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	#endregion

	/// <summary>
	/// Clase usada para contener los datos de la entrada de un vídeo en el feed RSS
	/// </summary>
	public class ElementoEntradaVideo
	{
		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; set; }

		/// <summary>
		/// Gets the video.
		/// </summary>
		/// <value>The video.</value>
		public string Video { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; set; }

		/// <summary>
		/// Gets the thumbnail.
		/// </summary>
		/// <value>The thumbnail.</value>
		public string Thumbnail { get; set; }

		/// <summary>
		/// Gets the link.
		/// </summary>
		/// <value>The link.</value>
		public string Link { get; set; }

		/// <summary>
		/// Gets the elements.
		/// </summary>
		/// <param name="response">The response.</param>
		/// <returns></returns>
		public static List<ElementoEntradaVideo> GetElements(string response)
		{
			// Malformed XML throws here; the view models catch it.
			XElement rss = XElement.Parse(response);

			// Only items directly under a channel count; a feed with none yields an empty list.
			IEnumerable<XElement> elements = rss.Descendants("channel").Elements("item");
			// Thumbnail is the url of the narrowest media:thumbnail in the Media RSS namespace, or
			// null if there is none; a missing or non-numeric width throws. Video is null when
			// there is no enclosure, but a missing title, description or link throws.
			return elements.Select(item => new ElementoEntradaVideo()
			{
				Title = item.Element("title").Value,
				Description = item.Element("description").Value,
				Video = item.Element("enclosure") == null ? null : item.Element("enclosure").Attribute("url").Value,
				Link = item.Element("link").Value,
				Thumbnail = item.Descendants(Media + "thumbnail")
						.OrderBy(thumb => int.Parse(thumb.Attribute("width").Value))
						.Select(thumb => thumb.Attribute("url").Value)
						.FirstOrDefault()
			}).ToList();
		}

		/// <summary>
		/// Media
		/// </summary>
		public static XNamespace Media = "http://search.yahoo.com/mrss/";
	}
}
