using System.IO;
using System.Collections.Generic;
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using SCS900DxfUnmanaged;
using SCS900SurfaceUnmanaged;


namespace Brimeto.SCS900.DataModel
{
	public class CreateCircleModel : BaseCogoModel
	{
		protected List<IGCPoint> m_points;
		private double m_radius;

		public IGCPoint CenterPoint
		{
			get
			{
				if( m_points.Count < 1 )
					return null;
				return m_points[0];
			}
		}

		public IGCPoint OutsidePoint
		{
			get
			{
				if( m_points.Count < 2 )
					return null;
				return m_points[1];
			}
		}

		/// <summary>
		/// Update the elevations of CenterPoint: m_points[0], and outsidePoint: m_points[1].
		/// This method is only called by the ViewModel, which cannot access the IGCPoints.
		/// In order to avoid the risk of using stale IGCPoint references in the model, we save a copy of the
		/// control points used in the circle calculation.
		/// </summary>
		public void UpdatePointElevations( IGCPoint centerPoint, IGCPoint outsidePoint )
		{
			m_points[ 0 ] = centerPoint;
			if( m_points.Count >= 2 )
				m_points[ 1 ] = outsidePoint;
			else
				m_points.Add( outsidePoint ); // we save a copy of the points, because the
											  // OutSidePoint is calculated, not the original.
		}

		/// <summary>
		/// Returns the radius.  A Radius greater then zero indicates a theoritical
		/// circle, else the circle we are working with is actually read from a point
		/// and be calCirlce()
		/// </summary>
		public double Radius
		{
			get { return m_radius; }
		}

		/// <summary>
		/// Returns true if in the intial state, that is, we never set any label, or
		/// did a Reset()
		/// </summary>
		public override bool IsIntialState
		{
			get { return m_points.Count == 0 ; }
		}

		public override bool IsReadyToSave
		{
			get
			{
				// we are ready to save if there are two points or we had
				// set a radius.
				if( ( m_points.Count >= 2 ) && ( m_points[ 0 ] != null ) && ( m_points[ 1 ] != null ) )
					return true;
				if( ( m_points.Count == 1 ) && ( m_points[ 0 ] != null ) )
					return m_radius > 0;
				return false;
			}
		}

		public CreateCircleModel()
		{
			m_points = new List<IGCPoint>();
            m_radius = 0;
		}

		/// <summary>
		/// Add a point to the end of the point list
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override bool AddNewPoint( IGCPoint point, out NLSmartString errorMsg )
		{
			errorMsg = null;
			
			// There a three cases that can occur:
			// case 1: 	In this case, no control points have been added to the display list. 
			//           We want the control points, m_points[0], m_points[1], in the proper order.
			//			We get the point that is added next: C or E on the command line.
			// case 2: 	In this case there is one control point in the list. We know that he first control
			//          point (C or E) has already been selected, and the order is correct. Now we add the
			//          second control point: if the option is (E) center, we convert it to the approproate
			//          control point (C or E). Once done, we procceed to calculate the radius of the circle.
			// case 3:  In this case there are already two control points added to the display list. We remove
			// 			the last control point, which is calculated to be the edge of the circle, and then 
			//          we add the same in the case 2. We can use common code for Case 1,2 and 3.

			if( m_points.Count == 2)
			{
				m_points.RemoveAt( 1 ); // case 3: When we already have two labels added
				// we need to remove the last one, which is the outside point calculated last.
				// to redraw the circle with the new value.
			}
			m_points.Add( point ); // case 1 and case 2
			if( m_points.Count == 2 && m_points[0] != null && m_points[1] != null )
			{
				// case 2
				m_radius = m_points[ 1 ].Location.Inverse( m_points[ 0 ].Location );
			}
			return true;
		}
		
		///<summary>
		///This function sets the radius of circle in Circle Model. 
		///</summary>        
		public bool SetRadius( double dRadius )
		{
			if( dRadius <= 0)
				return false;

			m_radius = dRadius;
			
			return true;
		}

		/// <summary>
		/// Reset the data in the Model, to its initial state
		/// </summary>
		public override void Reset()
		{
			m_points.Clear();

			m_radius = 0;
		}

		/// <summary>
		/// The following points are used together to store the Undo operation:
		///
		/// Point 1: When we enter the command to create the circle, the list is clean.
		/// Point 2: When we add one control point, there is no change in the list,
		/// but the cmd-line is: "To Point"(the vocabulary is for the Table-point option).
		/// If we Undo at this point, we remove the last control point.
		/// Point 3: When we add the second control point, there is an extra piont added to
		/// the list: (the third point is the one used actually to draw the outside of the circle.
		/// If we undo here, we remove the second control point, and we remove the third point.
		/// </summary>
		public override void Undo()
		{
			if( m_points.Count == 2 ) // Point 3: 
			{
				m_points.RemoveAt( 1 );

				m_radius = 0;

				return;
			}

			if( m_points.Count == 1 ) // Point 2:
			{
				if( m_radius > 0 )
				{
					m_radius = 0;
					return;
				}

				m_points.RemoveAt( 0 );

				m_radius = 0;
			}
		}

		/// <summary>
		/// Generate a list of operations for the MapView as to what should be drawn
		/// based on the current state of the model
		/// </summary>
		/// <param name="UI">The UI factory</param>
		/// <returns></returns>
		public override IEnumerable<IMapObject> GetPlanMapObjects( IGCUIFactory UI )
		{
			List<IMapObject> ops = new List<IMapObject>();
			IGCPoint calCriclePt = null; // point to be added to the objects list.

			if( m_points != null && m_points.Count >= 1 )
				ops.Add( CreateSelectedPlanMapPointObject( m_points[ 0 ], Color.Red, UI ) );

			if( m_points != null && m_points.Count >= 2 )
				ops.Add( CreateSelectedPlanMapPointObject( m_points[ 1 ], Color.Blue, UI ) );

			if( (m_points != null) && (IsReadyToSave) )
			{
				if( ( m_points.Count >= 2 ) && ( m_points[ 0 ] != null ) && ( m_points[ 1 ] != null ) )
				{
					ops.Add( CreateMapArcToObject( m_points[ 1 ].Location, m_points[ 0 ].Location, m_points[ 1 ].Location, true, false, Color.Red, false ) );
				}
				else if( m_points.Count == 1 && m_points[ 0 ] != null && m_radius > 0 )
				{ 
					calCriclePt = new LocationPoint( new NLLocation( m_points[ 0 ].Location.x - m_radius, m_points[ 0 ].Location.y, m_points[ 0 ].Location.z ) );

					ops.Add( CreateSelectedPlanMapPointObject( calCriclePt, Color.Blue, UI ) );

					ops.Add( CreateMapArcToObject( calCriclePt.Location, m_points[ 0 ].Location, calCriclePt.Location, true, false, Color.Red, false ) );
				}
			}
			return ops;
		}

		/// <summary>
		/// This method should be called by the presenter to generate an empty cogo results report
		/// to populate with the points that are created by this CogoModel
		/// </summary>
		/// <returns>An empty cogo results report, or null if the model does not generate results</returns>
		public override Report GenerateReport()
		{
			return null;
		}

		/// <summary>
		/// This routines saves Circle Model Data, saves the circle information in the given file.
		/// </summary>
		/// <param name="sCircleName"></param>
		/// <param name="strDxfFile"></param>
		/// <param name="dxfFile"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public bool SaveCircle(string sCircleName, string strDxfFile, NativeDxfFile dxfFile, out NLSmartString errorMsg )
		{
			errorMsg = null;

			try
			{
                NativeWorkToDXFWriter theWriter = null;
                NativeDxfWriter theDxfWriter = null;

                try
                {
                    int nUnit = OpenWOWorkflowArgs.SurveyUnit.IntValue;

                    theWriter = new NativeWorkToDXFWriter(); // Exception : fail to create WorkToDXFWriteClass instance.

                    theWriter.StartConversion( nUnit, 3, dxfFile );

                    //  Exception : error occured while invoke Writer.WriteCircleToDxf(...)
                    theWriter.WriteCircleToDxf( sCircleName, CenterPoint.Location.x, CenterPoint.Location.y, CenterPoint.Location.z, m_radius, "7" );

                    theWriter.SetLayerColor( 1, "7" );

                    CStringWrapper tmpCStrWrapper = SCS900SurfaceUnmanagedLib.GetWindowTempFolder();
                    string strTempFolder = tmpCStrWrapper.GetText();

                    if( string.IsNullOrEmpty( strTempFolder ) )
                    {
                        strTempFolder = "\\windows\\temp";
                    }

                    string tempDwg = Path.Combine( strTempFolder, "IntermediateDwg.dwg" );

                    if( File.Exists( tempDwg ) )
                        File.Delete( tempDwg );

                    theDxfWriter = new NativeDxfWriter( dxfFile, tempDwg, false /*don't compress*/, false /*excluding breaks*/ );
                    theDxfWriter.WriteToFile();

                    try
                    {
                        theDxfWriter.Dispose();
                        theDxfWriter = null;

                        if( File.Exists( strDxfFile ) )
                            File.Delete( strDxfFile );

                        File.Copy( tempDwg, strDxfFile );
                    }
                    catch
                    {
                        errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                        return false;
                    }
                    finally
                    {
                        File.Delete( tempDwg );
                    }
                }
                finally
                {
                    if( theDxfWriter != null )
                        theDxfWriter.Dispose();

                    if( theWriter != null )
                        theWriter.Dispose();
                }
			}
			catch
			{
				errorMsg = SCS900Strings.Err_FailedToSaveToFile;
				return false;
			}
			return true;
		}

	}
}
