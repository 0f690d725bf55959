/*
 * Keeps a most-recently-used list of 2D pattern material types and saves it to and loads it from
 * XML. The list is capped at five and seeded with five default types. AddRecentType is the only
 * path that reorders it. LoadCore starts from the defaults and replays the saved names through
 * AddRecentType, so loaded entries come out in saved order.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
	using System;
	using System.Xml;
	using System.Linq;
	using System.Collections.Generic;
	using CyteNo.TrendX.VisualModel.Elements.Materials;

	public sealed class Pattern2DMaterialCommandParameter : CommandParameter
	{
		/// <summary>
		/// Cap on the list. Five types are seeded and AddRecentType never lowers the count, so the
		/// list holds exactly this many entries.
		/// </summary>
		private const int MaxRecentTypeCount = 5;

		private readonly List<Pattern2DMaterialType> recentTypes = new List<Pattern2DMaterialType>();

		public Pattern2DMaterialCommandParameter(CommandManager manager)
			: base(manager) => ResetRecentTypes();

		public Pattern2DMaterialCommandParameter()
			: this(null) { }

		public IEnumerable<Pattern2DMaterialType> RecentTypes
		{
			get
			{
				return recentTypes;
			}
		}
		/// <summary>
		/// Called by the constructor and at the start of LoadCore, so loaded names are layered over
		/// the defaults rather than over the previous list.
		/// </summary>
		private void ResetRecentTypes()
		{
			Pattern2DMaterialType[] initTypes =
			{
				Pattern2DMaterialTypes.Lines,
				Pattern2DMaterialTypes.Cross,
				Pattern2DMaterialTypes.Bricks,
				Pattern2DMaterialTypes.Wicker,
				Pattern2DMaterialTypes.Textile,
			};

			recentTypes.Clear();

			recentTypes.AddRange(initTypes);
		}

		public void AddRecentType(Pattern2DMaterialType type)
		{
			// Removing first keeps each type at most once, so re-adding an existing type moves it
			// to the front.
			recentTypes.Remove(type);

			recentTypes.Insert(0, type);

			// Only a type not already in the list can push the count past the cap, and the tail
			// entries are dropped.
			while (recentTypes.Count > MaxRecentTypeCount)
				recentTypes.RemoveRange(MaxRecentTypeCount, recentTypes.Count - MaxRecentTypeCount);
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);

			var doc = storer.Document;

			var recentTypesEle = doc.CreateElement("RecentTypes");

			element.AppendChild(recentTypesEle);

			foreach (var curType in RecentTypes)
			{
				var curTypeEle = doc.CreateElement("RecentType");

				recentTypesEle.AppendChild(curTypeEle);

				curTypeEle.SetAttribute("Name", Pattern2DMaterialTypes.GetName(curType));
			}
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);

			ResetRecentTypes();

			var types = new List<Pattern2DMaterialType>();

			const string nameAttributeText = "Name";

			var recentTypesName = loader.GetAtomizedName("RecentTypes");

			var eleName = loader.GetAtomizedName("RecentType");

			var rNameName = loader.GetAtomizedName(nameAttributeText);

			foreach (XmlNode curNode in element.ChildNodes)
				if (curNode.NodeType == XmlNodeType.Element && curNode.Name == recentTypesName)
					foreach (XmlNode curNode2 in curNode.ChildNodes)
						if (curNode2.NodeType == XmlNodeType.Element && curNode2.Name == eleName)
						{
							string typeName = null;

							foreach (XmlAttribute curAttribute in curNode2.Attributes)
								if (curAttribute.Name == rNameName)
									typeName = curAttribute.Value;

							Pattern2DMaterialType type = Pattern2DMaterialTypes.GetPatternType(typeName);

							types.Add(type);
						}
			
			// Each AddRecentType puts its type at the front, so the saved list is replayed in
			// reverse. For saved [A, B] over the defaults, adding B and then A gives [A, B, Lines,
			// Cross, Bricks].
			types.Reverse();

			foreach (var curType in types)
				AddRecentType(curType);
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			const string recentTypesParagraphTitle = "RecentTypesChildText";

			// Aggregate without a seed needs a non-empty sequence, which the five-entry list
			// always supplies.
			documentator.AddParagraph(recentTypesParagraphTitle, RecentTypes.Select(type => type.Name).Aggregate((types, type) => types + "," + type));
		}
	}
}
