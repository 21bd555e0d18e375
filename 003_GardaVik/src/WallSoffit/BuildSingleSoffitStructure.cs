/*
 * Splits a wall polyline at the points nearest the two ends of a soffit polyline and builds two
 * closed outlines, one for each way round the wall, each made of that wall stretch plus the
 * soffit. ChooseStructure stores the document, soffit and wall in static fields and runs
 * FindWallSegment. That method builds both candidates and picks one by the "Layout App" XData on
 * the soffit; when none is stored, it asks the user with a hatch preview, and that dialog writes
 * the choice back as XData. Results stay in the static fields, of which only _completePolyline can
 * be read from outside. A rejected soffit is removed from the database and the results are set to
 * null.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLibUtils;
using NSVLIBConstants;
using ZalriRex;

using System;

namespace GardaVik.WallSoffit
{
    internal class BuildSingleSoffitStructure
    {
        
        /// <summary>
        /// Set by each ChooseStructure call and read by every other method, so ChooseStructure must
        /// run first. ReadXdata and SetXData use the active document's database instead.
        /// </summary>
        private static Document _doc;
        private static Database _db;

        /// <summary>
        /// Null unless the soffit passed in was closed. It then holds that closed original, which
        /// keeps the ObjectId and XData, while _soffitFace becomes the opened copy.
        /// </summary>
        private static ZalriRex.Polyline _soffitPl;
        /// <summary>
        /// The soffit as an open polyline; its StartPoint and EndPoint are the points projected
        /// onto the wall.
        /// </summary>
        private static ZalriRex.Polyline _soffitFace = new ZalriRex.Polyline();
        /// <summary>
        /// The stretch of wall between the two projected points on the chosen side, or null after
        /// the user rejects the soffit.
        /// </summary>
        private static ZalriRex.Polyline _wallSegment = new ZalriRex.Polyline();
        private static ZalriRex.Region _region = new ZalriRex.Region();
        /// <summary>
        /// The chosen closed outline (wall stretch plus soffit). _region is built from it, and both
        /// are null after a rejection.
        /// </summary>
        public static ZalriRex.Polyline _completePolyline { get; protected set; } = new ZalriRex.Polyline();
        private static ZalriRex.Polyline _wallPl;
        /// <summary>
        /// Becomes true once a closed soffit has been opened; ChooseStructure does not reset it.
        /// </summary>
        private static bool _inscribed = false;

        /// <summary>
        /// Entry point: the results are left in the static fields, and a user prompt may appear
        /// when the soffit carries no stored choice.
        /// </summary>
        public static void ChooseStructure(Document doc, ZalriRex.Polyline soffitPolyline, ZalriRex.Polyline wallPL)
        {
            _doc = doc;            
            _db = _doc.Database;
            _soffitFace = soffitPolyline;
            // Cleared so that a closed original from an earlier call is not used for the XData
            // lookup or the removal in this call.
            _soffitPl = null;
            _wallPl = wallPL;
            FindWallSegment();            
        }

        private static void FindWallSegment()
        {
            
            // A closed soffit is first opened against the wall so that it has a start and end
            // point to cut at. The closed original is kept in _soffitPl because the XData choice is
            // stored on it.
            if (_soffitFace.Closed)
            {
                var inscribed = new Inscribed(_wallPl);
                _soffitPl = _soffitFace;
                _soffitFace = inscribed.OpenInscribed(new ZalriRex.Polyline(_soffitFace.Clone() as Autodesk.AutoCAD.DatabaseServices.Polyline));
                _inscribed = true;
                _wallSegment = _wallPl;
            }
            // Projecting with extend false keeps both points on the wall itself, so their
            // parameters lie within the wall's own parameter range.
            var startPoint = _wallPl.GetClosestPointTo(_soffitFace.StartPoint, false);
            var startParam = _wallPl.GetParameterAtPoint(startPoint);
            var endPoint = _wallPl.GetClosestPointTo(_soffitFace.EndPoint, false);
            // The end parameter is pulled back by 0.01 so it differs from the start parameter and
            // stays below the wall's last parameter; on an open wall this keeps the end vertex
            // from being taken twice by the Math.Floor loops. An end on the closed wall's first
            // vertex is pulled back from its last parameter instead.
            var endParam = _wallPl.GetParameterAtPoint(endPoint)-0.01;                
            // Example: a closed wall with 5 vertices has EndParam 5; an end on vertex 0 gives 0 -
            // 0.01 = -0.01, which becomes 4.99.
            if (endParam < 0) endParam += _wallPl.EndParam;

            ZalriRex.Polyline wallSegment1 = new ZalriRex.Polyline();
            ZalriRex.Polyline wallSegment2 = new ZalriRex.Polyline();
            ZalriRex.Polyline completePolyline1 = new ZalriRex.Polyline();
            ZalriRex.Polyline completePolyline2 = new ZalriRex.Polyline();

            // Both builders fill the same four outputs. Set 1 covers the wall stretch between the
            // two parameters that does not pass vertex 0; set 2 wraps past the last vertex back
            // through vertex 0.
            if (startParam < endParam)
            {
                StartParamLessThanEndParam(startParam, endParam, out wallSegment1, out wallSegment2, out completePolyline1, out completePolyline2);
            }
            else
            {
                EndParamLessThanStartParam(startParam, endParam, out wallSegment1, out wallSegment2, out completePolyline1, out completePolyline2);
            }
            try
            {
                ZalriRex.Polyline wallSegment = new ZalriRex.Polyline();
                ZalriRex.Polyline wallSegmentToReverse = new ZalriRex.Polyline();
                ZalriRex.Polyline completePolylineForHatch = new ZalriRex.Polyline();
                ZalriRex.Polyline completePolylineToReverse = new ZalriRex.Polyline();

                // Pairs the smaller-area outline with its wall segment and keeps the other pair
                // for the larger-area choice; the comparison is by reference.
                ZalriRex.Polyline smallerPolyline = FindSmallerPolyline(completePolyline1, completePolyline2);
                if(smallerPolyline == completePolyline1)
                {
                    wallSegment = wallSegment1;
                    wallSegmentToReverse = wallSegment2;
                    completePolylineToReverse = completePolyline2;
                }
                else
                {
                    wallSegment = wallSegment2;
                    completePolylineToReverse = completePolyline1;
                    wallSegmentToReverse = wallSegment1;
                }


                // When a closed original exists, its XData overrides the opened copy, since the
                // choice is written to the original.
                var soffitClass = ReadXdata(_soffitFace, "Layout App");
                if (_soffitPl != null)
                {
                    soffitClass = ReadXdata(_soffitPl, "Layout App");
                }
                // No stored choice, so the user decides; the returned tuple is ("yes", wall
                // segment, closed outline) or ("no", null, null).
                if (soffitClass == null)
                    {
                        var returnValue = LetUserDecide(wallSegment1, wallSegment2, completePolyline1, completePolyline2);

                        if (returnValue.Item1 == "yes")
                        {
                            _wallSegment = returnValue.Item2;
                            _region = new ZalriRex.Region(NSVLibUtils.Welmebex.Utilities.ToRegion(returnValue.Item3));
                            _completePolyline = returnValue.Item3;
                        }
                        else
                        {
                            _wallSegment = null;
                            _region = null;
                            _completePolyline = null;

                            // The soffit is removed through whichever object is database-resident:
                            // the opened face if it has an ObjectId, otherwise the closed
                            // original.
                            if(_soffitFace.ObjectId != ObjectId.Null)
                            {
                                _db.RemoveObject(new ObjectIdCollection { _soffitFace.ObjectId });
                            }
                            else
                            {
                                _db.RemoveObject(new ObjectIdCollection { _soffitPl.ObjectId });
                            }
                            
                        }
                    }
                    else
                {
                    // ReadXdata returns only "smaller area", "larger area" or null, so this else
                    // branch is reached for "larger area".
                    if (soffitClass == "smaller area")
                    {                         
                            _wallSegment = wallSegment;
                            _completePolyline = smallerPolyline;                         
                        
                    }
                    else
                    {                       
                            _wallSegment = wallSegmentToReverse;
                            _completePolyline = completePolylineToReverse;                        
                    }
                }
                // After a rejection _completePolyline is null and no region is built.
                if (_completePolyline != null)
                    _region = new ZalriRex.Region(NSVLibUtils.Welmebex.Utilities.ToRegion(_completePolyline));

            }
            catch (Exception)
            {
                // Any failure in choosing or building is rethrown as a plain Exception with this
                // message, and the original exception is not attached.
                throw new Exception("error while defining which side is soffit");
            }
        }

        /// <summary>
        /// Returns one of the two references passed in, and callers compare the result by
        /// reference. Equal areas give completePolyline1.
        /// </summary>
        private static ZalriRex.Polyline FindSmallerPolyline(ZalriRex.Polyline completePolyline1, ZalriRex.Polyline completePolyline2)
        {
            ZalriRex.Polyline smallerPolyline = new ZalriRex.Polyline();

            if (completePolyline1.Area > completePolyline2.Area)
            {
                smallerPolyline = completePolyline2;
            }
            else
            {
                smallerPolyline = completePolyline1;
            }
            return smallerPolyline;
        }


        /// <summary>
        /// Shows the current choice as a hatch and loops on a Yes/No/Invert prompt. Every Invert
        /// writes the new choice into the soffit's XData before the next prompt.
        /// </summary>
        private static (string, ZalriRex.Polyline, ZalriRex.Polyline) LetUserDecide(ZalriRex.Polyline wallSegment1, 
                                                                                          ZalriRex.Polyline wallSegment2, 
                                                                                          ZalriRex.Polyline completePolyline1, 
                                                                                          ZalriRex.Polyline completePolyline2)
        {
            ZalriRex.Polyline wallSegmentToUse = new ZalriRex.Polyline();
            ZalriRex.Polyline wallSegmentToReverse = new ZalriRex.Polyline();
            ZalriRex.Polyline completePolylineToReverse = new ZalriRex.Polyline();

            var smallerPolyline = FindSmallerPolyline(completePolyline1, completePolyline2);
            if (smallerPolyline == completePolyline1)
            {
                wallSegmentToUse = wallSegment1;                
                completePolylineToReverse = completePolyline2;
                wallSegmentToReverse = wallSegment2;
            }
            else
            {
                wallSegmentToUse = wallSegment2;
                completePolylineToReverse = completePolyline1;
                wallSegmentToReverse = wallSegment1;
            }


            

            // The XData writes share this transaction and are committed at the end, whatever the
            // user answers.
            using (var tr = _db.TransactionManager.StartTransaction())
            {
                var accept = new PromptKeywordOptions("Accept soffit?");
                accept.Keywords.Add("Yes");
                accept.Keywords.Add("No");
                accept.Keywords.Add("Invert");
                accept.AllowNone = false;
                accept.Keywords.Default = "Yes";                

                // polylineToReverse is the closed outline currently offered and hatched, and
                // polylineToReturn its wall segment; both start on the smaller-area side.
                ZalriRex.Polyline polylineToReturn = wallSegmentToUse;
                ZalriRex.Polyline polylineToReverse = smallerPolyline;
                
                // Stores "smaller area" before asking, to match the side shown first and the
                // default keyword Yes.
                if (_soffitFace.ObjectId != ObjectId.Null)
                 {
                     SetXData(tr, _soffitFace.ObjectId, "Layout App", "smaller area");
                 }
                 else
                 {
                     SetXData(tr, _soffitPl.ObjectId, "Layout App", "smaller area");

                 }                

                (string, ZalriRex.Polyline, ZalriRex.Polyline) userReturn = (string.Empty, null, null);                
                PromptResult promptResult;
                do
                {
                    // Each pass hatches the outline currently offered; 51 and 80 are passed to
                    // ToHatch as given.
                    var hatchOnSmallerPolyline = NSVLibUtils.Welmebex.Utilities.ToHatch(NSVLibUtils.Welmebex.Utilities.ToRegion(polylineToReverse), 51, 80);
                     ObjectsUtils.DrawObjects(new Entity[] { hatchOnSmallerPolyline });
                     // Queues a redraw so the hatch is visible while GetKeywords waits for input.
                     _db.TransactionManager.QueueForGraphicsFlush();

                     promptResult = _doc.Editor.GetKeywords(accept);

                     // Escape or any other non-OK status is handled as No.
                     if (promptResult.Status != PromptStatus.OK)
                     {
                         userReturn = ("no", null, null);
                     }
                    else if (promptResult.StringResult == "Invert")
                    {                        


                        // Invert toggles between the two sides. The first Invert switches to the
                        // larger area and writes "larger area"; a second switches back and writes
                        // "smaller area". userReturn is filled in, but the loop repeats, so the
                        // next prompt decides.
                        if (polylineToReturn == wallSegmentToUse)
                        {
                            if (_soffitFace.ObjectId != ObjectId.Null)
                            {
                                SetXData(tr, _soffitFace.ObjectId, "Layout App", "larger area");
                            }
                            else
                            {
                                SetXData(tr, _soffitPl.ObjectId, "Layout App", "larger area");
                            }
                            polylineToReturn = wallSegmentToReverse;
                            polylineToReverse = completePolylineToReverse;
                            userReturn = ("yes", polylineToReturn, polylineToReverse);
                            
                        }
                        else
                        {
                            if (_soffitFace.ObjectId != ObjectId.Null)
                            {                                
                                SetXData(tr, _soffitFace.ObjectId, "Layout App", "smaller area");                
                            }
                            else
                            {
                                SetXData(tr, _soffitPl.ObjectId, "Layout App", "smaller area");

                            }
                            polylineToReturn = wallSegmentToUse;
                            polylineToReverse = smallerPolyline;
                            userReturn = ("yes", polylineToReturn, polylineToReverse);
                        }
                    }
                    else if (promptResult.StringResult == "No")
                    {
                        userReturn = ("no", null, null);
                    }
                    else if (promptResult.StringResult == "Yes")
                    {                        
                            userReturn = ("yes", polylineToReturn, polylineToReverse);

                    }                    
                    // The preview hatch is removed on every pass, before the next one is drawn or
                    // the method returns.
                    _db.RemoveObject(new ObjectIdCollection { hatchOnSmallerPolyline.ObjectId });
                }
                while (promptResult.StringResult == "Invert");
                // The loop has ended on any answer other than Invert; committing keeps the XData
                // that was last written.
                tr.Commit();
                return userReturn;
            }
        }

        /// <summary>
        /// Case where the soffit's start projects before its end along the wall. Set 1 walks the
        /// wall forward from startParam to endParam; set 2 walks on from endParam past the last
        /// vertex and round to startParam. Each outline then closes through the soffit vertices.
        /// </summary>
        private static void StartParamLessThanEndParam(double startParam, 
                                                       double endParam,
                                                       out ZalriRex.Polyline wallSegment1, 
                                                       out ZalriRex.Polyline wallSegment2, 
                                                       out ZalriRex.Polyline completePolyline1, 
                                                       out ZalriRex.Polyline completePolyline2)
        {
            // A plane through the world origin normal to the current UCS Z axis; Convert2d turns
            // the 3D points at the cut parameters into 2D vertices on it.
            Matrix3d currentUCS = _doc.Editor.CurrentUserCoordinateSystem;
            Point3d origin = Point3d.Origin;
            Vector3d normal = Vector3d.ZAxis;
            normal = normal.TransformBy(currentUCS);
            Plane plane = new Plane(origin, normal);

            wallSegment1 = new ZalriRex.Polyline();

            completePolyline1 = new ZalriRex.Polyline();


            var point = _wallPl.GetPointAtParameter(startParam).Convert2d(plane);

            wallSegment1.AddVertexAt(wallSegment1.NumberOfVertices, point, 0, 0, 0);


            // Takes the whole wall vertices strictly between the cuts. For startParam 1.3 and
            // endParam 3.69 these are vertices 2 and 3, giving wallSegment1 = P(1.3), V2, V3,
            // P(3.69).
            for (int i = (int)Math.Ceiling(startParam); i <= Math.Floor(endParam); i++)
            {
                point = _wallPl.GetPoint2dAt(i);
                wallSegment1.AddVertexAt(wallSegment1.NumberOfVertices, point, 0, 0, 0);                
                // completePolyline1 gets only the whole wall vertices; the soffit vertices added
                // next stand in for the cut points.
                completePolyline1.AddVertexAt(completePolyline1.NumberOfVertices, point, 0, 0, 0);                
            }

            point = _wallPl.GetPointAtParameter(endParam).Convert2d(plane);
            wallSegment1.AddVertexAt(wallSegment1.NumberOfVertices, point, 0, 0, 0);            

            wallSegment1 = new ZalriRex.Polyline(wallSegment1.RemoveLoopsFromPolyline());

            var soffitNumberOfVertices = _soffitFace.NumberOfVertices;

            // The soffit is walked backwards, from its end (near endParam) to its start (near
            // startParam), so the outline returns to where the wall part began.
            for (int j = soffitNumberOfVertices - 1; j >= 0; j--)
            {
                point = _soffitFace.GetPoint2dAt(j);
                completePolyline1.AddVertexAt(completePolyline1.NumberOfVertices, point, 0, 0, 0);
            }
                        
            completePolyline1 = new ZalriRex.Polyline(completePolyline1.RemoveLoopsFromPolyline());            
            completePolyline1.Closed = true;
            

            completePolyline2 = new ZalriRex.Polyline();
            

            wallSegment2 = new ZalriRex.Polyline();
            point = _wallPl.GetPointAtParameter(endParam).Convert2d(plane);        
            wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);
            
            // Continues from endParam to the wall's last vertex. For a 6-vertex wall and endParam
            // 3.69, this takes vertices 4 and 5.
            for (int i = (int)Math.Ceiling(endParam); i < _wallPl.NumberOfVertices; i++)
            {

                point = _wallPl.GetPoint2dAt(i);
                wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);                
                completePolyline2.AddVertexAt(completePolyline2.NumberOfVertices, point, 0, 0, 0);              
            }
            // Then from vertex 0 up to floor(startParam). For startParam 1.3 that is vertices 0
            // and 1, so set 2 is P(3.69), V4, V5, V0, V1, P(1.3).
            for (int i = 0; i <= Math.Floor(startParam); i++)
            {

                point = _wallPl.GetPoint2dAt(i);
                wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);                
                completePolyline2.AddVertexAt(completePolyline2.NumberOfVertices, point, 0, 0, 0);
            }

            point = _wallPl.GetPointAtParameter(startParam).Convert2d(plane);
            wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);
            
            wallSegment2 = new ZalriRex.Polyline(wallSegment2.RemoveLoopsFromPolyline());

            // Here the soffit is walked forwards, from its start (near startParam) to its end
            // (near endParam), to meet the wall part's first vertex after endParam.
            for (int j = 0; j < _soffitFace.NumberOfVertices; j++)
            {
                point = _soffitFace.GetPoint2dAt(j);
                completePolyline2.AddVertexAt(completePolyline2.NumberOfVertices, point, 0, 0, 0);
            }
                       
            completePolyline2 = new ZalriRex.Polyline(completePolyline2.RemoveLoopsFromPolyline());
            completePolyline2.Closed = true;
            
            // ACI colours 1 (red) and 4 (cyan) are set on the two outlines.
            completePolyline1.ColorIndex = 1;
            completePolyline2.ColorIndex = 4;            
        }

        /// <summary>
        /// Mirror case where the soffit's end projects before its start. Here wallSegment1 runs
        /// from endParam forward to startParam, the opposite of its direction in
        /// StartParamLessThanEndParam.
        /// </summary>
        private static void EndParamLessThanStartParam(double startParam, 
                                                       double endParam, 
                                                       out ZalriRex.Polyline wallSegment1, 
                                                       out ZalriRex.Polyline wallSegment2, 
                                                       out ZalriRex.Polyline completePolyline1, 
                                                       out ZalriRex.Polyline completePolyline2)
        {
            Matrix3d currentUCS = _doc.Editor.CurrentUserCoordinateSystem;
            Point3d origin = Point3d.Origin;
            Vector3d normal = Vector3d.ZAxis;
            normal = normal.TransformBy(currentUCS);
            Plane plane = new Plane(origin, normal);
            Point2d point;

            completePolyline1 = new ZalriRex.Polyline();
            // completePolyline1 starts with the soffit forwards, ending near endParam, then
            // continues along the wall from endParam to startParam and closes back to the soffit
            // start.
            for (int i = 0; i < _soffitFace.NumberOfVertices; i++)
            {
                point = _soffitFace.GetPoint2dAt(i);
                completePolyline1.AddVertexAt(completePolyline1.NumberOfVertices, point, 0, 0, 0);
            }

            wallSegment1 = new ZalriRex.Polyline();
            point = _wallPl.GetPointAtParameter(endParam).Convert2d(plane);
            wallSegment1.AddVertexAt(wallSegment1.NumberOfVertices, point, 0, 0, 0);
            // Whole vertices between the cuts. For endParam 0.99 and startParam 2.5 these are
            // vertices 1 and 2.
            for (int i = (int)Math.Ceiling(endParam); i <= Math.Floor(startParam); i++)
            {
                point = _wallPl.GetPoint2dAt(i);                
                wallSegment1.AddVertexAt(wallSegment1.NumberOfVertices, point, 0, 0, 0);                
                completePolyline1.AddVertexAt(completePolyline1.NumberOfVertices, point, 0, 0, 0);                
            }
            point = _wallPl.GetPointAtParameter(startParam).Convert2d(plane);
            wallSegment1.AddVertexAt(wallSegment1.NumberOfVertices, point, 0, 0, 0);

            wallSegment1 = new ZalriRex.Polyline(wallSegment1.RemoveLoopsFromPolyline());

            
            completePolyline1 = new ZalriRex.Polyline(completePolyline1.RemoveLoopsFromPolyline());            
            completePolyline1.Closed = true;

            

            wallSegment2 = new ZalriRex.Polyline();            
            point = _wallPl.GetPointAtParameter(startParam).Convert2d(plane);
            wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);

            
            completePolyline2 = new ZalriRex.Polyline();
            
            // Set 2 runs from startParam past the last vertex and through vertex 0 up to
            // floor(endParam).
            for (int i = (int)Math.Ceiling(startParam); i < _wallPl.NumberOfVertices; i++)
            {
                point = _wallPl.GetPoint2dAt(i);
                // Writes the drawing's point display mode once per vertex; it does not affect the
                // geometry built here.
                _db.Pdmode = 34;
                wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);
                completePolyline2.AddVertexAt(completePolyline2.NumberOfVertices, point, 0, 0, 0);                
            }
            for (int i = 0; i <= Math.Floor(endParam); i++)
            {
                point = _wallPl.GetPoint2dAt(i);                
                wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);                
                completePolyline2.AddVertexAt(completePolyline2.NumberOfVertices, point, 0, 0, 0);                
            }
            
            point = _wallPl.GetPointAtParameter(endParam).Convert2d(plane);
            wallSegment2.AddVertexAt(wallSegment2.NumberOfVertices, point, 0, 0, 0);

            wallSegment2 = new ZalriRex.Polyline(wallSegment2.RemoveLoopsFromPolyline());

            // The soffit is walked backwards here, from its end near endParam back to its start
            // near startParam, which closes the outline at the wall part's first vertex.
            for (int i = _soffitFace.NumberOfVertices - 1; i >= 0; i--)
            {
                point = _soffitFace.GetPoint2dAt(i);

                completePolyline2.AddVertexAt(completePolyline2.NumberOfVertices, point, 0, 0, 0);
            }

            
            completePolyline2 = new ZalriRex.Polyline(completePolyline2.RemoveLoopsFromPolyline());
            completePolyline2.Closed = true;

            
            completePolyline1.ColorIndex = 1;
            completePolyline2.ColorIndex = 4;            
        }        

        /// <summary>
        /// Builds a region of the wall with the soffit area subtracted from it.
        /// </summary>
        private static ZalriRex.Region CreateInscribedSoffitRegion()
        {
            // Region.CreateFromCurves needs closed loops, and only the first region it returns is
            // used.
            var soffitAsRegionCollectionRegion = new ZalriRex.Region(Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves(
                new DBObjectCollection { _soffitFace })[0] as Autodesk.AutoCAD.DatabaseServices.Region);

            // The wall region is cloned and the subtraction is done on the clone, leaving the
            // region that ToRegion returned as it was.
            var wallAsRegion = new ZalriRex.Region(NSVLibUtils.Welmebex.Utilities.ToRegion(_wallPl).Clone()
                as Autodesk.AutoCAD.DatabaseServices.Region);
            // The soffit region is subtracted from the wall region, and the wall region is
            // returned.
            wallAsRegion.BooleanOperation(BooleanOperationType.BoolSubtract, soffitAsRegionCollectionRegion);
            return wallAsRegion;
        }


        /// <summary>
        /// Returns "smaller area", "larger area" or null. Null also covers the case where the app
        /// name was not yet registered, since no entity can then carry XData for it.
        /// </summary>
        public static string ReadXdata(Entity soffitPolyline, string appName)
        {
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                // A missing app name is registered and committed, and null is returned without
                // reading the entity.
                RegAppTable regTable = (RegAppTable)tr.GetObject(Application.DocumentManager.MdiActiveDocument.Database.RegAppTableId, OpenMode.ForRead);

                //create Reg App if it doesn't exist

                if (!regTable.Has(appName))
                {
                    using (RegAppTableRecord regAppRecord = new RegAppTableRecord())
                    {
                        regAppRecord.Name = appName;
                        regTable.UpgradeOpen();
                        regTable.Add(regAppRecord);
                        regTable.DowngradeOpen();
                        tr.AddNewlyCreatedDBObject(regAppRecord, true);
                        tr.Commit();
                    }
                    // Returning null here makes FindWallSegment treat the soffit as having no
                    // stored choice and prompt the user.
                    return null;
                }


                //Get XData
                ResultBuffer rb = soffitPolyline.GetXDataForApplication(appName);


                //if XData exists, open it up and read it
                if (rb == null) return null;

                // Matching ignores case, and the first matching ASCII string wins; any other XData
                // values are skipped.
                foreach (TypedValue tv in rb.AsArray())
                {
                    if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString &&
                        tv.Value.ToString().ToLower() == "smaller area")
                    {
                        return "smaller area";
                    }
                    else if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString &&
                        tv.Value.ToString().ToLower() == "larger area")
                    {
                        return "larger area";
                    }
                }
                // Reached only when no known value is found. When the entity has no XData for the
                // app, the method returns before this without committing, and nothing was changed.
                tr.Commit();
                return null;
            }
        }

        /// <summary>
        /// Works inside the caller's transaction, so the value persists only when the caller
        /// commits. The id must belong to a database-resident entity, which is why callers choose
        /// between _soffitFace and _soffitPl.
        /// </summary>
        public static void SetXData(Transaction tr, ObjectId soffitPolylineID, string appName, string xData)
        {

            RegAppTable regTable =
                (RegAppTable)tr.GetObject(Application.DocumentManager.MdiActiveDocument.Database.RegAppTableId,
                                            OpenMode.ForRead);

            // The app name must be in the RegApp table before XData that names it can be assigned.
            if (!regTable.Has(appName))
            {
                using (RegAppTableRecord regAppRecord = new RegAppTableRecord())
                {
                    regAppRecord.Name = appName;
                    regTable.UpgradeOpen();
                    regTable.Add(regAppRecord);
                    regTable.DowngradeOpen();
                    tr.AddNewlyCreatedDBObject(regAppRecord, true);
                }
            }

            // Opened for write within the caller's transaction, since the XData is replaced below.
            Entity soffitPolyline = tr.GetObject(soffitPolylineID, OpenMode.ForWrite) as Entity;
            // XData must begin with the application-name entry (DXF 1001), followed here by one
            // ASCII string (DXF 1000) holding the choice.
            ResultBuffer soffitPolylineRB =
                new ResultBuffer(
                                new TypedValue(
                                    (int)DxfCode.ExtendedDataRegAppName, appName),
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, xData));
            // Assigning the buffer replaces this app's earlier value, so calling it again switches
            // between "smaller area" and "larger area".
            soffitPolyline.XData = soffitPolylineRB;

        }

    }
}
