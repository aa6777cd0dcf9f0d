using System;

using Rhino.DocObjects;
using Rhino.Geometry;

using TELSAZO.Grade;
using TELSAZO.Grade.Common;

namespace TELSAZO.Grade.Extensions
{

/// <summary>
/// Both methods return at once on a null object, and any object type other than the three grade
/// kinds is ignored.
/// </summary>
public static class AnnotationObjectBase_ExtensionMethods
{

/// <summary>
/// Detaches dynamic content associated with an object.
/// </summary>
/// <param name="aob">AnnotationObjectBase to detach dynamic content for.</param>
public static void DetachDynamicCalviViaContent( this AnnotationObjectBase aob )
{
    if( aob == null )
        return;

    Rhino.RhinoDoc rDoc = aob.Document;
    Rhino.Collections.ArchivableDictionary uD = aob.Attributes.UserDictionary;

    // Detaching only resets the stored object type to Unknown and commits it. The geometry and
    // text stay as they are, and later updates fall through to default and leave the object alone.
    switch( uD.GetTELSAZOObjectType() )
    {
        case TELSAZOObjectType.SpotLevel:
            uD.SetTELSAZOObjectType( TELSAZOObjectType.Unknown );
            aob.CommitChanges();
            break;
        case TELSAZOObjectType.SpotGrade:
            uD.SetTELSAZOObjectType( TELSAZOObjectType.Unknown );
            aob.CommitChanges();
            break;
        case TELSAZOObjectType.PointToPointGrade:
            uD.SetTELSAZOObjectType( TELSAZOObjectType.Unknown );
            aob.CommitChanges();
            break;

        default:
            break;
    }
}

/// <summary>
/// Updates dynamic content associated with an object with a new grade calculation.
/// </summary>
/// <param name="aob">AnnotationObjectBase representing a grade that holds a dynamically contructed string.</param>
/// <param name="gcr">A GradeCalculationResult holding data to update that string.</param>
public static void UpdateDynamicCalviViaContent( this AnnotationObjectBase aob, GradeCalculationResult gcr )
{
    if( aob == null )
        return;

    Rhino.RhinoDoc rDoc = aob.Document;
    Rhino.Collections.ArchivableDictionary uD = aob.Attributes.UserDictionary;

    switch( uD.GetTELSAZOObjectType() )
    {
        case TELSAZOObjectType.SpotGrade:
            // The exact type is checked, not "is", so subclasses of LeaderObject are skipped and
            // left unchanged.
            if( aob.GetType() == typeof( LeaderObject ) )
            {
                LeaderObject lObj = (LeaderObject)aob;
                Leader newLead = gcr.CreateSpotGradeLeader( lObj.LeaderGeometry.ParentDimensionStyle, lObj.LeaderGeometry.Points3D[0] );
                string cleanString = gcr.GenerateGradeDisplayString( lObj.LeaderGeometry );

                // The display string goes into the user dictionary and is committed before the
                // leader is replaced, so the stored slope value matches the new leader.
                uD.SetFormattedSlopeValue( cleanString );
                lObj.CommitChanges();
                // The spot grade leader is rebuilt, not just re-texted, so its slope arrow can
                // follow the new calculation. It keeps the old style and first point.
                rDoc.Objects.Replace( lObj.Id, newLead );
            }
            break;
        case TELSAZOObjectType.SpotLevel:
            if( aob.GetType() == typeof( LeaderObject ) )
            {
                LeaderObject lObj = (LeaderObject)aob;

                lObj.LeaderGeometry.PlainText = gcr.GenerateGradeDisplayString( lObj.LeaderGeometry );
                lObj.CommitChanges();
            }
            break;
        case TELSAZOObjectType.PointToPointGrade:
            if( aob.GetType() == typeof( LinearDimensionObject ) )
            {
                LinearDimensionObject ldObj = (LinearDimensionObject)aob;
                ldObj.LinearDimensionGeometry.PlainText = gcr.GenerateGradeDisplayString( ldObj.LinearDimensionGeometry );

                // Arrows point toward the lower end. PointFrom higher than PointTo shows an arrow
                // only at the second end, and the reverse shows it only at the first.
                if( gcr.PointFrom.Z > gcr.PointTo.Z )
                {
                    ldObj.LinearDimensionGeometry.ArrowheadType1 = DimensionStyle.ArrowType.None;
                    ldObj.LinearDimensionGeometry.ArrowheadType2 = DimensionStyle.ArrowType.OpenArrow;
                }
                else if( gcr.PointFrom.Z < gcr.PointTo.Z )
                {
                    ldObj.LinearDimensionGeometry.ArrowheadType1 = DimensionStyle.ArrowType.OpenArrow;
                    ldObj.LinearDimensionGeometry.ArrowheadType2 = DimensionStyle.ArrowType.None;
                }
                else
                {
                    ldObj.LinearDimensionGeometry.ArrowheadType1 = DimensionStyle.ArrowType.OpenArrow;
                    ldObj.LinearDimensionGeometry.ArrowheadType2 = DimensionStyle.ArrowType.OpenArrow;
                }

                ldObj.CommitChanges();
            }
            break;
        default:
            break;
    }
}

}
}
