/*
 * Command parameter that adds a marker type to the base CommandParameter state, raises a change
 * notice when the type changes, and keeps the type in an XML attribute. Saving writes the
 * attribute only for a non-Cross type. Loading first resets the type to Cross and then applies the
 * attribute if it parses, so a missing attribute means Cross.
 */
using System;
using System.Xml;
using CyteNo.TrendX.Data.Core;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Core;
using CyteNo.TrendX.VisualModel.Core.Base2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public sealed class Dot2DCommandParameter : CommandParameter
    {
        public MarkerType MarkerType
        {
            get
            {
                return markerType;
            }
            set
            {
                // Setting the current value again raises no change notice.
                if( markerType != value )
                {
                    markerType = value;
                    RaiseChanged( "MarkerType" );
                }
            }
        }

        public Dot2DCommandParameter( CommandManager manager ) : base( manager )
        {
        }

        /// <summary>
        /// Builds the parameter with a null manager.
        /// </summary>
        public Dot2DCommandParameter() : this( null )
        {
        }

        protected override void SaveCore( DocumentStorer storer, XmlElement element )
        {
            base.SaveCore( storer, element );
            
            // Cross is left out of the XML because LoadCore treats a missing attribute as Cross.
            if( MarkerType != MarkerType.Cross )
            {
                element.SetAttribute( "MarkerType", MarkerType.ToString() );
            }
        }

        protected override void LoadCore( DocumentLoader loader, XmlElement element )
        {
            base.LoadCore( loader, element );
            
            // The reset keeps a type from an earlier state when the attribute is absent. It can
            // raise a change notice of its own.
            MarkerType = MarkerType.Cross;
            
            var mtId = loader.GetAtomizedName( "MarkerType" );
            
            foreach( XmlAttribute attr in element.Attributes )
            {
                if( attr.Name == mtId )
                {
                    MarkerType parsedType;
                    // A value that fails to parse is skipped, so the type stays Cross.
                    if( Enum.TryParse( attr.Value, out parsedType ) )
                    {
                        MarkerType = parsedType;
                    }
                }
            }
        }

        protected override void OutputDebugDocument( DebuggeeDocumentator documentator )
        {
            base.OutputDebugDocument( documentator );
            documentator.AddParagraph( "MT", MarkerType );
        }

        private MarkerType markerType = MarkerType.Cross;
    }
}
