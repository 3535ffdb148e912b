/*
 * Inspects a grayscale product image for two side wings with HALCON operators, and provides the
 * geometric helpers the inspection uses. AlgoRun converts the bitmap and finds the product by
 * thresholding. It then measures a reference edge with rake, fits a line to it with
 * pts_to_best_line, and rotates the image so that edge is axis-aligned. In the rotated frame it
 * carves a central rectangle and two side bands out of the product region, checks wing count,
 * overflow and corner distances, and gets corner points from get_rectangle2_coners.
 * scale_image_range stretches contrast for the wing rakes, and rake uses gen_arrow_contour_xld to
 * draw its direction arrow. Results return as flags, a message and integer point arrays in
 * original image coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using HalconDotNet;
using OBTENEX_Halcon_Vision;

namespace SyriNex
{
    /// <summary>
    /// Helpers share no fields: each method takes its inputs as HTuple or HObject parameters and
    /// hands results back through out or ref parameters, so calls carry no state between them.
    /// </summary>
    public static class Vision3D_2DAlgo
    {
        /// <summary>
        /// Builds one XLD contour for each (Row1,Column1) to (Row2,Column2) pair as a six-point
        /// polyline: start, tip, first barb end, tip, second barb end, tip. The caller owns
        /// ho_Arrow and must dispose it. HeadLength and HeadWidth may be single values because
        /// HTuple arithmetic applies a one-element tuple to every element.
        /// </summary>
        public static void gen_arrow_contour_xld(out HObject ho_Arrow, HTuple hv_Row1, HTuple hv_Column1, HTuple hv_Row2,
         HTuple hv_Column2, HTuple hv_HeadLength, HTuple hv_HeadWidth)
        {

            // Stack for temporary objects 
            HObject[] OTemp = new HObject[20];

            // Local iconic variables 

            HObject ho_TempArrow = null;


            // Local control variables 

            HTuple hv_Length = null, hv_ZeroLengthIndices = null;
            HTuple hv_DR = null, hv_DC = null, hv_HalfHeadWidth = null;
            HTuple hv_RowP1 = null, hv_ColP1 = null, hv_RowP2 = null;
            HTuple hv_ColP2 = null, hv_Index = null;
            // Initialize local and output iconic variables 
            HOperatorSet.GenEmptyObj(out ho_Arrow);
            // ho_TempArrow is created empty up front, so the Dispose calls in the loop and in the
            // catch block always have an object to release.
            HOperatorSet.GenEmptyObj(out ho_TempArrow);
            try
            {
                // Recreating ho_Arrow as an empty object gives the loop an empty collection to
                // append each pair's contour to.
                ho_Arrow.Dispose();
                HOperatorSet.GenEmptyObj(out ho_Arrow);
                //This procedure generates arrow shaped XLD contours,
                //pointing from (Row1, Column1) to (Row2, Column2).
                //If starting and end point are identical, a contour consisting
                //of a single point is returned.
                //
                //input parameteres:
                //Row1, Column1: coordinates of the arrows' starting points
                //Row2, Column2: coordinates of the arrows' end points
                //HeadLength, HeadWidth: size of the arrow heads in pixels
                //
                //output parameter:
                //Arrow: The resulting XLD contour
                //
                //The input tuples Row1, Column1, Row2, and Column2 have to be of 
                //the same length.
                //HeadLength and HeadWidth either have to be of the same length as
                //Row1, Column1, Row2, and Column2 or have to be a single element.
                //If one of the above restrictions is violated, an error will occur.
                //
                //
                //Init
                HOperatorSet.DistancePp(hv_Row1, hv_Column1, hv_Row2, hv_Column2, out hv_Length);
                //
                //Calculate auxiliary variables.
                hv_ZeroLengthIndices = hv_Length.TupleFind(0);
                // TupleFind yields -1 when no length is 0, so comparing the index tuple with -1
                // tells whether any pair has identical start and end points.
                if ((int)(new HTuple(hv_ZeroLengthIndices.TupleNotEqual(-1))) != 0)
                {
                    // Marking zero lengths as -1 keeps the divisions below from dividing by zero.
                    // It also serves as the marker the loop tests to emit a one-point contour
                    // instead of an arrow.
                    hv_Length[hv_ZeroLengthIndices] = -1;
                }
                // DR and DC form the unit direction vector from start to tip. For a pair marked -1
                // they are not used, because the loop takes the single-point branch.
                hv_DR = (1.0 * (hv_Row2 - hv_Row1)) / hv_Length;
                hv_DC = (1.0 * (hv_Column2 - hv_Column1)) / hv_Length;
                hv_HalfHeadWidth = hv_HeadWidth / 2.0;
                //
                //Calculate end points of the arrow head.
                hv_RowP1 = (hv_Row1 + ((hv_Length - hv_HeadLength) * hv_DR)) + (hv_HalfHeadWidth * hv_DC);
                // The barb ends lie HeadLength back from the tip along the shaft, shifted by half
                // the head width along the normal (DC, -DR) and its opposite. Example: (0,0) to
                // (0,100) with HeadLength 25 and HeadWidth 25 gives Length 100, DR 0, DC 1, so P1
                // = (12.5, 75) and P2 = (-12.5, 75).
                hv_ColP1 = (hv_Column1 + ((hv_Length - hv_HeadLength) * hv_DC)) - (hv_HalfHeadWidth * hv_DR);
                hv_RowP2 = (hv_Row1 + ((hv_Length - hv_HeadLength) * hv_DR)) - (hv_HalfHeadWidth * hv_DC);
                hv_ColP2 = (hv_Column1 + ((hv_Length - hv_HeadLength) * hv_DC)) + (hv_HalfHeadWidth * hv_DR);
                //
                //Finally create output XLD contour for each input point pair
                for (hv_Index = 0; (int)hv_Index <= (int)((new HTuple(hv_Length.TupleLength())) - 1); hv_Index = (int)hv_Index + 1)
                {
                    // A length of -1 identifies a pair whose start and end coincide; it gets a
                    // contour made of the start point alone.
                    if ((int)(new HTuple(((hv_Length.TupleSelect(hv_Index))).TupleEqual(-1))) != 0)
                    {
                        ho_TempArrow.Dispose();
                        HOperatorSet.GenContourPolygonXld(out ho_TempArrow, hv_Row1.TupleSelect(hv_Index),
                            hv_Column1.TupleSelect(hv_Index));
                    }
                    else
                    {
                        ho_TempArrow.Dispose();
                        // The polyline returns to the tip between the barbs, so a single open
                        // contour draws the shaft and both head strokes.
                        HOperatorSet.GenContourPolygonXld(out ho_TempArrow, ((((((((((hv_Row1.TupleSelect(
                            hv_Index))).TupleConcat(hv_Row2.TupleSelect(hv_Index)))).TupleConcat(hv_RowP1.TupleSelect(
                            hv_Index)))).TupleConcat(hv_Row2.TupleSelect(hv_Index)))).TupleConcat(hv_RowP2.TupleSelect(
                            hv_Index)))).TupleConcat(hv_Row2.TupleSelect(hv_Index)), ((((((((((hv_Column1.TupleSelect(
                            hv_Index))).TupleConcat(hv_Column2.TupleSelect(hv_Index)))).TupleConcat(hv_ColP1.TupleSelect(
                            hv_Index)))).TupleConcat(hv_Column2.TupleSelect(hv_Index)))).TupleConcat(hv_ColP2.TupleSelect(
                            hv_Index)))).TupleConcat(hv_Column2.TupleSelect(hv_Index)));
                    }
                    // ConcatObj returns a new object. The current collection is therefore copied,
                    // the old handle disposed, and the copy released after concatenation, which
                    // appends the new contour without leaking the previous collection.
                    OTemp[0] = ho_Arrow.CopyObj(1, -1);
                    ho_Arrow.Dispose();
                    HOperatorSet.ConcatObj(OTemp[0], ho_TempArrow, out ho_Arrow);
                    OTemp[0].Dispose();
                }
                ho_TempArrow.Dispose();

                return;
            }
            catch (HalconException HDevExpDefaultException)
            {
                ho_TempArrow.Dispose();

                // On a HALCON error the local temporary is released and the exception is passed
                // on; ho_Arrow is left for the caller to dispose.
                throw HDevExpDefaultException;
            }
        }

        /// <summary>
        /// Computes the four corners and four edge midpoints of a rotated rectangle from
        /// half-lengths Len1 and Len2, angle Phi and centre (CenterX, CenterY). Callers here pass
        /// the column as X and the row as Y, so Y grows downward and sine terms enter with the
        /// opposite sign. Midpoint i lies between corner i and corner i+1, wrapping from 3 back to
        /// 0. Example: Len1 10, Len2 5, Phi 0, centre X 100, Y 50 gives corners (90,45), (110,45),
        /// (110,55), (90,55) as (X,Y).
        /// </summary>
        public static void get_rectangle2_coners(HTuple hv_Len1, HTuple hv_Len2, HTuple hv_Phi, HTuple hv_CenterX, HTuple hv_CenterY, out HTuple hv_CornerY, 
            out HTuple hv_CornerX, out HTuple hv_LineCenterY, out HTuple hv_LineCenterX)
        {
            // Local control variables 

            HTuple hv_Y_start = null, hv_X_start = null, hv_Cos = null;
            HTuple hv_Sin = null;
            // Initialize local and output iconic variables 

            hv_CornerY = new HTuple();
            hv_CornerX = new HTuple();
            hv_LineCenterY = new HTuple();
            hv_LineCenterX = new HTuple();
            hv_Y_start = 0;
            hv_X_start = 0;
            //y方向为x轴对应的方向  x方向为y轴对应的方向


            //计算出矩形的四个角点及四条边的中点
            if ((int)(new HTuple(((hv_Len1.TupleLessEqual(0))).TupleOr(new HTuple(hv_Len2.TupleLessEqual(0))))) != 0)
            {


                // A non-positive half-length returns all four outputs as empty tuples; no corners
                // or midpoints are produced.
                return;
            }
            // Each corner step below appends one value per element of the inputs. With scalar
            // inputs the corner tuples end with exactly four entries, which the fixed indices 0 to
            // 3 further down depend on.
            HOperatorSet.TupleCos(hv_Phi, out hv_Cos);
            HOperatorSet.TupleSin(hv_Phi, out hv_Sin);
            //
            hv_X_start = (hv_CenterX - (hv_Len1 * hv_Cos)) - (hv_Len2 * hv_Sin);
            // Corner 0 is the centre minus Len1 along the axis (cos, -sin) and minus Len2 along
            // the normal (sin, cos). Corners 1, 2 and 3 flip the signs of those two terms to walk
            // around the rectangle.
            hv_Y_start = hv_CenterY - ((-hv_Len1 * hv_Sin) + (hv_Len2 * hv_Cos));

            hv_CornerY = hv_CornerY.TupleConcat(hv_Y_start);
            hv_CornerX = hv_CornerX.TupleConcat(hv_X_start);
            //
            hv_X_start = (hv_CenterX + (hv_Len1 * hv_Cos)) - (hv_Len2 * hv_Sin);
            hv_Y_start = hv_CenterY - ((hv_Len1 * hv_Sin) + (hv_Len2 * hv_Cos));

            hv_CornerY = hv_CornerY.TupleConcat(hv_Y_start);
            hv_CornerX = hv_CornerX.TupleConcat(hv_X_start);
            //
            hv_X_start = (hv_CenterX + (hv_Len1 * hv_Cos)) + (hv_Len2 * hv_Sin);
            hv_Y_start = hv_CenterY - ((hv_Len1 * hv_Sin) - (hv_Len2 * hv_Cos));

            hv_CornerY = hv_CornerY.TupleConcat(hv_Y_start);
            hv_CornerX = hv_CornerX.TupleConcat(hv_X_start);
            //
            hv_X_start = (hv_CenterX - (hv_Len1 * hv_Cos)) + (hv_Len2 * hv_Sin);
            hv_Y_start = hv_CenterY -((-hv_Len1 * hv_Sin) - (hv_Len2 * hv_Cos));

            hv_CornerY = hv_CornerY.TupleConcat(hv_Y_start);
            hv_CornerX = hv_CornerX.TupleConcat(hv_X_start);

            //
            hv_LineCenterY[0] = (((hv_CornerY.TupleSelect(0)) + (hv_CornerY.TupleSelect(1)))) * 0.5;
            // Each midpoint averages two neighbouring corners. With the example above, midpoint 0
            // between corners 0 and 1 is (100,45), and midpoint 3 between corners 3 and 0 is
            // (90,50).
            hv_LineCenterX[0] = (((hv_CornerX.TupleSelect(0)) + (hv_CornerX.TupleSelect(1)))) * 0.5;
            //
            hv_LineCenterY[1] = (((hv_CornerY.TupleSelect(1)) + (hv_CornerY.TupleSelect(2)))) * 0.5;
            hv_LineCenterX[1] = (((hv_CornerX.TupleSelect(1)) + (hv_CornerX.TupleSelect(2)))) * 0.5;
            //
            hv_LineCenterY[2] = (((hv_CornerY.TupleSelect(2)) + (hv_CornerY.TupleSelect(3)))) * 0.5;
            hv_LineCenterX[2] = (((hv_CornerX.TupleSelect(2)) + (hv_CornerX.TupleSelect(3)))) * 0.5;
            //
            hv_LineCenterY[3] = (((hv_CornerY.TupleSelect(3)) + (hv_CornerY.TupleSelect(0)))) * 0.5;
            hv_LineCenterX[3] = (((hv_CornerX.TupleSelect(3)) + (hv_CornerX.TupleSelect(0)))) * 0.5;

            return;
        }

        /// <summary>
        /// Fits a straight line to the points (Rows, Cols) and returns its end points together with
        /// a two-point XLD segment. The fit runs only when ActiveNum is above 1 and at least
        /// ActiveNum columns are given; otherwise the end points stay 0 and ho_Line stays empty.
        /// Every call in this file passes the point count as ActiveNum, so in practice two or more
        /// points are needed.
        /// </summary>
        public static void pts_to_best_line(out HObject ho_Line, HTuple hv_Rows, HTuple hv_Cols,
            HTuple hv_ActiveNum, out HTuple hv_Row1, out HTuple hv_Column1, out HTuple hv_Row2,
            out HTuple hv_Column2)
        {



            // Local iconic variables 

            HObject ho_Contour;


            // Local control variables 

            HTuple hv_Length = null, hv_Nr = null, hv_Nc = null;
            HTuple hv_Dist = null, hv_NumPoints = null;
            // Initialize local and output iconic variables 
            HOperatorSet.GenEmptyObj(out ho_Line);
            HOperatorSet.GenEmptyObj(out ho_Contour);
            try
            {
                //returns dummy line, if no points
                hv_Row1 = 0;
                hv_Column1 = 0;
                hv_Row2 = 0;
                hv_Column2 = 0;
                ho_Line.Dispose();
                HOperatorSet.GenEmptyObj(out ho_Line);
                HOperatorSet.TupleLength(hv_Cols, out hv_Length);
                // Only Cols is counted here, yet the polygon below pairs each row with a column,
                // so Rows and Cols must be the same length.
                if ((int)((new HTuple(hv_Length.TupleGreaterEqual(hv_ActiveNum))).TupleAnd(new HTuple(hv_ActiveNum.TupleGreater(
                    1)))) != 0)
                {
                    ho_Contour.Dispose();
                    // Joining the points into a polygon contour lets FitLineContourXld serve as a
                    // fitter for a plain point set.
                    HOperatorSet.GenContourPolygonXld(out ho_Contour, hv_Rows, hv_Cols);
                    // Tukey weighting over the whole contour (-1), with no end points clipped, 5
                    // iterations and clipping factor 2, lowers the weight of outlying edge points.
                    // Nr, Nc and Dist describe the fitted line in normal form, one entry per line
                    // returned.
                    HOperatorSet.FitLineContourXld(ho_Contour, "tukey", -1, 0, 5, 2, out hv_Row1, out hv_Column1,
                        out hv_Row2, out hv_Column2, out hv_Nr, out hv_Nc, out hv_Dist);
                    HOperatorSet.TupleLength(hv_Dist, out hv_NumPoints);
                    // Dist has one entry for each fitted line, so a length below 1 means the fit
                    // returned no line and ho_Line stays empty.
                    if ((int)(new HTuple(hv_NumPoints.TupleLess(1))) != 0)
                    {
                        //not enough points remaining after robust reduction.
                        ho_Contour.Dispose();
                        return;
                    }
                    ho_Line.Dispose();
                    // ho_Line joins the two fitted end points; callers in this file work with the
                    // numeric end points rather than this contour.
                    HOperatorSet.GenContourPolygonXld(out ho_Line, hv_Row1.TupleConcat(hv_Row2), hv_Column1.TupleConcat(
                        hv_Column2));
                    ho_Contour.Dispose();
                }
                else
                {
                    //not enough points available
                    ho_Contour.Dispose();
                    return;
                }

                return;
            }
            catch (HalconException HDevExpDefaultException)
            {
                ho_Contour.Dispose();

                throw HDevExpDefaultException;
            }
        }

   // Main procedure 
        public static void rake (HObject ho_Image, out HObject ho_Regions, HTuple hv_Elements,
    HTuple hv_DetectHeight, HTuple hv_DetectWidth, HTuple hv_Sigma, HTuple hv_Threshold,
    HTuple hv_Transition, HTuple hv_Select, HTuple hv_Row1, HTuple hv_Column1, HTuple hv_Row2,
    HTuple hv_Column2, out HTuple hv_ResultRow, out HTuple hv_ResultColumn)
        {



            // Local iconic variables 

            HObject ho_ContCircle;
            // rake spaces Elements measuring rectangles evenly from (Row1,Column1) to
            // (Row2,Column2). Each rectangle is DetectHeight long across the rake line and
            // DetectWidth wide along it, and at most one edge is kept per rectangle: the one with
            // the largest absolute amplitude. Edges are appended in rake order, so sections with
            // no edge or outside the image leave no entry and the output can be shorter than
            // Elements. ho_Regions collects the rake line, every rectangle and one arrow for
            // display.
            HObject ho_Rectangle = null, ho_Arrow = null;


            // Local control variables 

            HTuple hv_Row = null, hv_Column = null;
            HTuple hv_Width = null, hv_Height = null, hv_DetectWidthL = null;
            HTuple hv_MsrHandle_Measure = null, hv_Index = null, hv_Rows = null;
            HTuple hv_Columns = null, hv_Angle = null;
            HTuple hv_RowTmp = null, hv_ColTmp = null;
            HTuple hv_AmpTmp = null, hv_DistanceTmp = null, hv_I = null;
            HTuple hv_RowFirst = null, hv_ColFirst = null, hv_MaxAmp = null;
            HTuple hv_Nmax = null;
            // Initialize local and output iconic variables 

            HOperatorSet.GenEmptyObj(out ho_Regions);
            HOperatorSet.GenEmptyObj(out ho_ContCircle);
            HOperatorSet.GenEmptyObj(out ho_Rectangle);
            HOperatorSet.GenEmptyObj(out ho_Arrow);
            try
            {


                //This procedure demonstrates the finding of edges along a rake.
                //
                //It generates a rake with the measure_xxx operators, and then measures
                //all edges within this rake, returning the positions
                //of the strongest edge in each section.
                //
                //A typical task for the rake is the detection and measurement of objects
                //placed at approximately regular intervals.
                ////
                ////Input parameters:
                ////------------------
                ////
                ////Image:
                ////  is the image in which the rake should be used to detect edges.
                ////
                ////Elements:
                ////  is the number of measurements to distribute over the whole rake.
                ////  This is equal to the number of rake sections.
                ////
                ////DetectHeight:
                ////  is the height of the detection areas in pixels.
                ////
                ////DetectWidth:
                ////  is the width of the detection areas in pixels.
                ////
                ////Sigma:
                ////  is the smoothing of the gray values of the edges in the direction
                ////  perpendicular to that of the edge to be found.
                ////
                ////Threshold:
                ////  is the minimum gray-value difference (e.g., 30) of the two sides
                ////  of an edge.
                ////
                ////Transition: 'negative', 'positive', 'all':
                ////  determines which edges to select depending on their gray-value
                ////  transition.
                ////
                ////Select: 'first', 'last', 'all':
                ////  Determines which edges are measured within one measurement area.
                ////
                ////Row1, Column1, Row2, and Column2:
                ////  The points specify the start and end of the rake
                ////
                ////
                ////Output parameters:
                ////------------------
                ////
                ////ResultRow:
                ////  returns the row coordinate of the edges found.
                ////ResultColumn:
                ////  returns the column coordinate of the edges found.
                ////
                HOperatorSet.GetImageSize(ho_Image, out hv_Width, out hv_Height);
                //
                //Initialize some local values.
                ho_Regions.Dispose();
                // The output collection starts empty; each display contour is appended with the
                // ConcatObj, dispose and swap pattern used below.
                HOperatorSet.GenEmptyObj(out ho_Regions);

                hv_ResultRow = new HTuple();
                hv_ResultColumn = new HTuple();
                //
                ho_ContCircle.Dispose();
                // The full rake line is the first contour stored in ho_Regions.
                HOperatorSet.GenContourPolygonXld(out ho_ContCircle, hv_Row1.TupleConcat(hv_Row2),
                    hv_Column1.TupleConcat(hv_Column2));
                {
                    HObject ExpTmpOutVar_0;
                    HOperatorSet.ConcatObj(ho_Regions, ho_ContCircle, out ExpTmpOutVar_0);
                    ho_Regions.Dispose();
                    ho_Regions = ExpTmpOutVar_0;
                }
                //
                //Determine the orientation of the rectangles.
                HOperatorSet.AngleLx(hv_Row1, hv_Column1, hv_Row2, hv_Column2, out hv_Angle);
                // AngleLx gives the direction of the rake line, and adding 90 degrees turns each
                // measure profile across it, so MeasurePos finds edges that cross the rake line.
                // Example: a rake from (100,500) to (100,100) runs toward smaller columns, AngleLx
                // returns pi, and the profiles get 3*pi/2, running along the rows.
                hv_Angle = hv_Angle + (new HTuple(90)).TupleRad();
                //Generate the rake (search areas for the edges)
                //and find the edges.
                HTuple end_val58 = hv_Elements;
                HTuple step_val58 = 1;
                // HTuple.Continue steps Index from 1 through Elements inclusive; an Elements of 0
                // runs no section.
                for (hv_Index = 1; hv_Index.Continue(end_val58, step_val58); hv_Index = hv_Index.TupleAdd(step_val58))
                {
                    //Construct the Search rectangles.
                    if ((int)(new HTuple(hv_Elements.TupleEqual(1))) != 0)
                    {
                        // With a single element the only rectangle sits at the midpoint of the
                        // rake.
                        hv_Row = (hv_Row1 + hv_Row2) * 0.5;
                        hv_Column = (hv_Column1 + hv_Column2) * 0.5;
                        // A centre outside rows 0 to Height-1 or columns 0 to Width-1 skips the
                        // section entirely: no rectangle is stored and no edge is reported for it.
                        if ((int)(new HTuple(((((hv_Row.TupleGreater(hv_Height - 1))).TupleOr(new HTuple(hv_Row.TupleLess(
                            0))))).TupleOr(new HTuple(hv_Column.TupleGreater(hv_Width - 1))))).TupleOr(
                            new HTuple(hv_Column.TupleLess(0))) != 0)
                        {
                            //Region of interest outside of image
                            continue;
                        }
                        // With one element the rectangle width becomes the whole rake length.
                        // DetectWidth is overwritten with it so the measure handle below uses the
                        // same width; only the local parameter changes, not the caller's tuple.
                        HOperatorSet.DistancePp(hv_Row1, hv_Column1, hv_Row2, hv_Column2, out hv_DetectWidthL);
                        hv_DetectWidth = hv_DetectWidthL.Clone();
                        ho_Rectangle.Dispose();
                        HOperatorSet.GenRectangle2ContourXld(out ho_Rectangle, hv_Row, hv_Column,
                            hv_Angle, hv_DetectHeight / 2, hv_DetectWidthL / 2);
                    }
                    else
                    {
                        // Section i of n is placed at fraction (i-1)/(n-1) along the rake, so the
                        // first and last centres land on the end points. Example: Elements 30 with
                        // Column1 = C+400 and Column2 = C-400 puts section 1 at C+400 and section
                        // 30 at C-400, with a spacing of 800/29, about 27.6 columns.
                        hv_Row = hv_Row1 + (((hv_Row2 - hv_Row1) * (hv_Index - 1)) / (hv_Elements - 1));
                        hv_Column = hv_Column1 + (((hv_Column2 - hv_Column1) * (hv_Index - 1)) / (hv_Elements - 1));
                        // The same image-bounds test as in the single-element case applies to each
                        // interpolated centre.
                        if ((int)(new HTuple(((((hv_Row.TupleGreater(hv_Height - 1))).TupleOr(new HTuple(hv_Row.TupleLess(
                            0))))).TupleOr(new HTuple(hv_Column.TupleGreater(hv_Width - 1))))).TupleOr(
                            new HTuple(hv_Column.TupleLess(0))) != 0)
                        {
                            //Region of interest outside of image
                            continue;
                        }
                        ho_Rectangle.Dispose();
                        HOperatorSet.GenRectangle2ContourXld(out ho_Rectangle, hv_Row, hv_Column,
                            hv_Angle, hv_DetectHeight / 2, hv_DetectWidth / 2);
                    }
                    //
                    {
                        HObject ExpTmpOutVar_0;
                        HOperatorSet.ConcatObj(ho_Regions, ho_Rectangle, out ExpTmpOutVar_0);
                        ho_Regions.Dispose();
                        ho_Regions = ExpTmpOutVar_0;
                    }
                    //The first rectangle gets the direction arrow:
                    if ((int)(new HTuple(hv_Index.TupleEqual(1))) != 0)
                    {
                        // The first section's arrow spans the rectangle's length DetectHeight
                        // through its centre. Because the row axis points down, the sine of -Angle
                        // gives the row offset and its cosine the column offset.
                        hv_Rows = (hv_Row + ((hv_DetectHeight / 2) * ((-hv_Angle)).TupleSin())).TupleConcat(
                            hv_Row - ((hv_DetectHeight / 2) * ((-hv_Angle)).TupleSin()));
                        hv_Columns = (hv_Column + ((hv_DetectHeight / 2) * ((-hv_Angle)).TupleCos())).TupleConcat(
                            hv_Column - ((hv_DetectHeight / 2) * ((-hv_Angle)).TupleCos()));
                        ho_Arrow.Dispose();
                        // The arrow runs from the second end point to the first, which points
                        // along Angle, the direction in which the measure profile runs. Its head
                        // length and width are fixed at 25 pixels.
                        gen_arrow_contour_xld(out ho_Arrow, hv_Rows.TupleSelect(1), hv_Columns.TupleSelect(
                            1), hv_Rows.TupleSelect(0), hv_Columns.TupleSelect(0), 25, 25);
                        {
                            HObject ExpTmpOutVar_0;
                            HOperatorSet.ConcatObj(ho_Regions, ho_Arrow, out ExpTmpOutVar_0);
                            ho_Regions.Dispose();
                            ho_Regions = ExpTmpOutVar_0;
                        }
                    }
                    //Get the edges.
                    HOperatorSet.GenMeasureRectangle2(hv_Row, hv_Column, hv_Angle, hv_DetectHeight / 2,
                        hv_DetectWidth / 2, hv_Width, hv_Height, "nearest_neighbor", out hv_MsrHandle_Measure);
                    // Any Transition other than 'negative' or 'positive' becomes 'all', and Select
                    // falls back to 'all' the same way, so MeasurePos never receives an unknown
                    // mode. Because the string comparison is case-sensitive, 'Positive' becomes
                    // 'all'.
                    if ((int)(new HTuple(hv_Transition.TupleEqual("negative"))) != 0)
                    {
                        hv_Transition = "negative";
                    }
                    else if ((int)(new HTuple(hv_Transition.TupleEqual("positive"))) != 0)
                    {
                        hv_Transition = "positive";
                    }
                    else
                    {
                        hv_Transition = "all";
                    }
                    if ((int)(new HTuple(hv_Select.TupleEqual("first"))) != 0)
                    {
                        hv_Select = "first";
                    }
                    else if ((int)(new HTuple(hv_Select.TupleEqual("last"))) != 0)
                    {
                        hv_Select = "last";
                    }
                    else
                    {
                        hv_Select = "all";
                    }
                    HOperatorSet.MeasurePos(ho_Image, hv_MsrHandle_Measure, hv_Sigma, hv_Threshold,
                        hv_Transition, hv_Select, out hv_RowTmp, out hv_ColTmp, out hv_AmpTmp, out hv_DistanceTmp);
                    // The handle is closed straight after measuring, so each pass of the loop
                    // releases the handle it created.
                    HOperatorSet.CloseMeasure(hv_MsrHandle_Measure);
                    hv_RowFirst = 0;
                    hv_ColFirst = 0;
                    hv_MaxAmp = 0;
                    HOperatorSet.TupleLength(hv_RowTmp, out hv_Nmax);
                    // A section that returned no edge adds nothing, and the loop moves on to the
                    // next section.
                    if ((int)(new HTuple(hv_Nmax.TupleLess(1))) != 0)
                    {
                        continue;
                    }
                    HTuple end_val148 = hv_Nmax - 1;
                    HTuple step_val148 = 1;
                    // The edge with the largest absolute amplitude wins, so rising and falling
                    // edges compete on strength alone. On a tie the earlier edge stays because the
                    // test is strictly greater: amplitudes -40, 25, 40 select the first edge.
                    for (hv_I = 0; hv_I.Continue(end_val148, step_val148); hv_I = hv_I.TupleAdd(step_val148))
                    {
                        if ((int)(new HTuple((((hv_AmpTmp.TupleSelect(hv_I)).TupleAbs())).TupleGreater(hv_MaxAmp))) != 0)
                        {
                            hv_RowFirst = hv_RowTmp.TupleSelect(hv_I);
                            hv_ColFirst = hv_ColTmp.TupleSelect(hv_I);
                            hv_MaxAmp = (hv_AmpTmp.TupleSelect(hv_I)).TupleAbs();
                        }
                    }
                    // MaxAmp is still 0 only if every amplitude was 0; otherwise exactly one point
                    // is appended for this section.
                    if ((int)(new HTuple(hv_MaxAmp.TupleGreater(0))) != 0)
                    {
                        hv_ResultRow = hv_ResultRow.TupleConcat(hv_RowFirst);
                        hv_ResultColumn = hv_ResultColumn.TupleConcat(hv_ColFirst);
                    }
                }
                ho_ContCircle.Dispose();
                ho_Rectangle.Dispose();
                ho_Arrow.Dispose();

                return;
            }
            catch (HalconException HDevExpDefaultException)
            {
                ho_ContCircle.Dispose();
                ho_Rectangle.Dispose();
                ho_Arrow.Dispose();

                throw HDevExpDefaultException;
            }
        }

        /// <summary>
        /// Maps gray values linearly from [Min,Max] to [Lower,Upper], by default 0 and 255, then
        /// clamps every channel to that output range. Min and Max may each be a two-element tuple
        /// [value, bound] that also sets the output bound. Example: Min 50 and Max 80 give Mult
        /// 255/30 = 8.5 and Add -425, so gray 50 becomes 0, 65 becomes 127.5 and 80 becomes 255. An
        /// input of 100 maps above 255 and ends at 255. The result is built channel by channel.
        /// </summary>
        public static void scale_image_range (HObject ho_Image, out HObject ho_ImageScaled,
      HTuple hv_Min, HTuple hv_Max)
        {



            // Stack for temporary objects 
            HObject[] OTemp = new HObject[20];

            // Local iconic variables 

            HObject ho_ImageScale = ho_Image.CopyObj(1, -1);
            HObject ho_ImageSelectedChannel = null, ho_SelectedRegionLower = null;
            HObject ho_SelectedRegionUpper = null;


            // Local control variables 

            HTuple hv_Lower = new HTuple();
            HTuple hv_Upper = new HTuple(), hv_Mult = null, hv_Add = null;
            HTuple hv_NumChannels = null, hv_ChannelId = null, hv_MinGray = null;
            HTuple hv_MaxGray = null, hv_Range = null;
            // Initialize local and output iconic variables 

            HOperatorSet.GenEmptyObj(out ho_ImageScaled);
            HOperatorSet.GenEmptyObj(out ho_ImageSelectedChannel);
            HOperatorSet.GenEmptyObj(out ho_SelectedRegionLower);
            HOperatorSet.GenEmptyObj(out ho_SelectedRegionUpper);
            try
            {
                //Scales the gray values of an image from the interval [Min,Max]
                //to [0,255] (default).
                //Gray values below Min are set to the lower bound,
                //gray values above Max are set to the upper bound.
                //
                //Input parameters:
                //Image: multi-channel input image to be scaled
                //Min: lower boundary for the scaling interval; if given as [Min,Lower],
                //     Lower is used as lower bound of the output instead of 0.
                //Max: upper boundary for the scaling interval; if given as [Max,Upper],
                //     Upper is used as upper bound of the output instead of 255.
                //
                //Output parameter:
                //ImageScaled: scaled output image
                //
                if ((int)(new HTuple(((hv_Min.TupleLength())).TupleEqual(2))) != 0)
                {

                    // A two-element Min is split into the input lower limit and the output lower
                    // bound; reassigning hv_Min changes only the local parameter.
                    hv_Lower = hv_Min[1];
                    hv_Min = hv_Min[0];
                }
                else
                {
                    hv_Lower = 0.0;
                }
                if ((int)(new HTuple(((hv_Max.TupleLength())).TupleEqual(2))) != 0)
                {
                    hv_Upper = hv_Max[1];
                    hv_Max = hv_Max[0];
                }
                else
                {
                    hv_Upper = 255.0;
                }
                // TupleReal forces real division, so integer bounds do not truncate: without it
                // 255/30 would give 8 instead of 8.5.
                hv_Mult = ((hv_Upper - hv_Lower).TupleReal()) / (hv_Max - hv_Min);
                hv_Add = (-hv_Mult) * hv_Min + hv_Lower;
                //
                OTemp[0] = ho_ImageScale.CopyObj(1, -1);
                ho_ImageScale.Dispose();
                // ScaleImage applies g*Mult+Add to all channels at once. The copy and dispose pair
                // replaces ho_ImageScale with the scaled image without leaking the old one.
                HOperatorSet.ScaleImage(OTemp[0], out ho_ImageScale, hv_Mult, hv_Add);
                OTemp[0].Dispose();
                //
                //Treat each channel separately.
                HOperatorSet.CountChannels(ho_ImageScale, out hv_NumChannels);
                hv_ChannelId = 1;
                for (hv_ChannelId = 1; hv_ChannelId.Continue(hv_NumChannels, 1); hv_ChannelId = hv_ChannelId.TupleAdd(1))
                {
                    ho_ImageSelectedChannel.Dispose();
                    HOperatorSet.AccessChannel(ho_ImageScale, out ho_ImageSelectedChannel, hv_ChannelId);
                    // MinMaxGray with percent 0 returns the true minimum and maximum of the
                    // channel, and these set the outer ends of the two clamp intervals.
                    HOperatorSet.MinMaxGray(ho_ImageSelectedChannel, ho_ImageSelectedChannel, 0, out hv_MinGray, out hv_MaxGray,
                        out hv_Range);
                    ho_SelectedRegionLower.Dispose();
                    // Pixels from the smaller of the channel minimum and Lower up to Lower are
                    // painted with Lower. Pixels from Upper up to the larger of Upper and the
                    // channel maximum are painted with Upper. Taking the min and max keeps each
                    // interval valid even when the channel already lies inside the range.
                    HOperatorSet.Threshold(ho_ImageSelectedChannel, out ho_SelectedRegionLower, ((hv_MinGray.TupleConcat(
                        hv_Lower))).TupleMin(), hv_Lower);
                    ho_SelectedRegionUpper.Dispose();
                    HOperatorSet.Threshold(ho_ImageSelectedChannel, out ho_SelectedRegionUpper, hv_Upper,
                        (hv_Upper.TupleConcat(hv_MaxGray)).TupleMax());
                    OTemp[0] = ho_ImageSelectedChannel.CopyObj(1, -1);
                    ho_ImageSelectedChannel.Dispose();
                    HOperatorSet.PaintRegion(ho_SelectedRegionLower, OTemp[0], out ho_ImageSelectedChannel,
                        hv_Lower, "fill");
                    OTemp[0].Dispose();
                    OTemp[0] = ho_ImageSelectedChannel.CopyObj(1, -1);
                    ho_ImageSelectedChannel.Dispose();
                    HOperatorSet.PaintRegion(ho_SelectedRegionUpper, OTemp[0], out ho_ImageSelectedChannel,
                        hv_Upper, "fill");
                    OTemp[0].Dispose();
                    //
                    if ((int)(new HTuple(hv_ChannelId.TupleEqual(1))) != 0)
                    {
                        // The first channel becomes the output image and later channels are
                        // appended in turn, so the output channel order matches the input.
                        ho_ImageScaled.Dispose();
                        HOperatorSet.CopyObj(ho_ImageSelectedChannel, out ho_ImageScaled, 1, 1);
                    }
                    else
                    {
                        OTemp[0] = ho_ImageScaled.CopyObj(1, -1);
                        ho_ImageScaled.Dispose();
                        HOperatorSet.AppendChannel(OTemp[0], ho_ImageSelectedChannel, out ho_ImageScaled);
                        OTemp[0].Dispose();
                    }
                }
                ho_ImageScale.Dispose();
                ho_ImageSelectedChannel.Dispose();
                ho_SelectedRegionLower.Dispose();
                ho_SelectedRegionUpper.Dispose();

                return;
            }
            catch (HalconException HDevExpDefaultException)
            {
                ho_ImageScale.Dispose();
                ho_ImageSelectedChannel.Dispose();
                ho_SelectedRegionLower.Dispose();
                ho_SelectedRegionUpper.Dispose();

                throw HDevExpDefaultException;
            }
        }
        
        /// <summary>
        /// Runs the whole 2D inspection on one bitmap. Every ref array is replaced by a new
        /// four-element array of zeros and the flags are reset first, so the values stay 0 unless
        /// the final point copy runs. The method returns true whenever the HALCON work completes,
        /// whether or not the product passed; the verdict is in nofindproduct, product2DIsOK and
        /// NGMsg. Only HalconException is caught, giving false with its text in errStr; other
        /// exception types leave the method.
        /// </summary>
        public static bool AlgoRun(Bitmap InputImg, ref Boolean nofindproduct, ref Boolean product2DIsOK, ref String NGMsg, ref int[] LXPoint, ref int[] LYPoint, ref int[] RXPoint, ref int[] RYPoint, ref int[] MXPoint, ref int[] MYPoint, ref String errStr)
        {
            LXPoint = new int[4];
            LYPoint = new int[4];
            RXPoint = new int[4];
            RYPoint = new int[4];
            MXPoint = new int[4];
            MYPoint = new int[4];
            nofindproduct = false;
            product2DIsOK = true;
            NGMsg = "";

            // Local iconic variables 

            HObject ho_Image, ho_Region;
            HObject ho_ImageReduced = null, ho_RegionBright = null, ho_ConnectedRegions = null;
            HObject ho_SelectedRegions = null, ho_RegionUnion = null, ho_SortedRegions = null;
            HObject ho_ObjectSelected = null, ho_RakeRegions = null, ho_BaseLine = null;
            HObject ho_RakeRegions2 = null, ho_ImageAffineTrans = null, ho_RegionAffineTrans = null;
            HObject ho_ImageReducedTrans = null, ho_ImageScaled = null, ho_RegionDilation = null;
            HObject ho_RegionDilationUnion = null, ho_RegionErosion = null, ho_RegionOpening = null;
            HObject ho_RegionOpening1 = null, ho_RegionRect = null, ho_RegionErosionH = null;
            HObject ho_RegionErosionV = null, ho_RegionCenter = null, ho_RegionWingArea = null;
            HObject ho_ImageWingArea = null, ho_RegionWing = null, ho_ConnectedWings = null;
            HObject ho_SelectedWings = null, ho_WingUnion = null, ho_WingIntersection = null;
            HObject ho_WingOutside = null, ho_Cross = null, ho_SortedWings = null;
            HObject ho_WingSelected = null, ho_WingFillUp = null, ho_WingOpening = null;
            HObject ho_WingOpening1 = null, ho_WingConnected = null, ho_WingMax = null;
            HObject ho_WingCenterCross = null, ho_RakeRegionsLeft = null, ho_LineLeft = null;
            HObject ho_CrossLeft1 = null, ho_CrossLeft2 = null, ho_InnerCross = null;
            HObject ho_RakeRegionsRight = null, ho_LineRight = null, ho_CrossRight1 = null;
            HObject ho_CrossRight2 = null, ho_LeftCross = null, ho_MiddleCross = null;
            HObject ho_RightCross = null;

            // Local control variables 

            HTuple hv_Distances = null, hv_Area = null, hv_Row = null, hv_Column = null;
            HTuple hv_AreaUnion = new HTuple(), hv_RowUnion = new HTuple(), hv_ColumnUnion = new HTuple();
            HTuple hv_AreaFirst = new HTuple(), hv_RowFirst = new HTuple(), hv_ColumnFirst = new HTuple();
            HTuple hv_RakeRows = new HTuple(), hv_RakeCols = new HTuple();
            HTuple hv_LineRow1 = new HTuple(), hv_LineCol1 = new HTuple();
            HTuple hv_LineRow2 = new HTuple(), hv_LineCol2 = new HTuple();
            HTuple hv_LineCenterRow = new HTuple(), hv_LineCenterCol = new HTuple();
            HTuple hv_LineLength = new HTuple(), hv_LinePhi = new HTuple();
            HTuple hv_HomMat2D = new HTuple(), hv_Orientation = new HTuple();
            HTuple hv_RakeRows2 = new HTuple(), hv_RakeCols2 = new HTuple();
            HTuple hv_AllRows = new HTuple(), hv_AllCols = new HTuple();
            HTuple hv_WingNumber = new HTuple();
            HTuple hv_OutsideArea = new HTuple(), hv_OutsideRow = new HTuple(), hv_OutsideCol = new HTuple();
            HTuple hv_CenterRow = new HTuple(), hv_CenterCol = new HTuple(), hv_CenterPhi = new HTuple();
            HTuple hv_CenterLen1 = new HTuple(), hv_CenterLen2 = new HTuple();
            HTuple hv_CenterCornerY = new HTuple(), hv_CenterCornerX = new HTuple();
            HTuple hv_CenterLineY = new HTuple(), hv_CenterLineX = new HTuple();
            HTuple hv_WingIndex = new HTuple();
            HTuple hv_WingRow = new HTuple(), hv_WingCol = new HTuple(), hv_WingPhi = new HTuple();
            HTuple hv_WingLen1 = new HTuple(), hv_WingLen2 = new HTuple();
            HTuple hv_WingCornerY = new HTuple(), hv_WingCornerX = new HTuple();
            HTuple hv_WingLineY = new HTuple(), hv_WingLineX = new HTuple();
            HTuple hv_CornerRatio = new HTuple(), hv_CornerSide = new HTuple();
            HTuple hv_LeftRakeRows = new HTuple(), hv_LeftRakeCols = new HTuple();
            HTuple hv_LeftRow1 = new HTuple(), hv_LeftCol1 = new HTuple();
            HTuple hv_LeftRow2 = new HTuple(), hv_LeftCol2 = new HTuple();
            HTuple hv_CornerIndices = new HTuple(), hv_LeftDist1 = new HTuple(), hv_LeftDist2 = new HTuple();
            HTuple hv_LeftInnerY = new HTuple(), hv_LeftInnerX = new HTuple();
            HTuple hv_InnerLineY = new HTuple(), hv_InnerLineX = new HTuple();
            HTuple hv_RightRakeRows = new HTuple(), hv_RightRakeCols = new HTuple();
            HTuple hv_RightRow1 = new HTuple(), hv_RightCol1 = new HTuple();
            HTuple hv_RightRow2 = new HTuple(), hv_RightCol2 = new HTuple();
            HTuple hv_RightDist1 = new HTuple(), hv_RightDist2 = new HTuple();
            HTuple hv_RightInnerY = new HTuple(), hv_RightInnerX = new HTuple();
            HTuple hv_DistanceRatio = new HTuple(), hv_DistanceInt = new HTuple();
            HTuple hv_OverSizeIndices = new HTuple(), hv_HomMat2DBack = new HTuple();
            HTuple hv_LeftRows = new HTuple(), hv_LeftCols = new HTuple();
            HTuple hv_MiddleRows = new HTuple(), hv_MiddleCols = new HTuple();
            HTuple hv_RightRows = new HTuple(), hv_RightCols = new HTuple();
            // Initialize local and output iconic variables 
            HOperatorSet.GenEmptyObj(out ho_Image);
            HOperatorSet.GenEmptyObj(out ho_Region);
            HOperatorSet.GenEmptyObj(out ho_ImageReduced);
            HOperatorSet.GenEmptyObj(out ho_RegionBright);
            HOperatorSet.GenEmptyObj(out ho_ConnectedRegions);
            HOperatorSet.GenEmptyObj(out ho_SelectedRegions);
            HOperatorSet.GenEmptyObj(out ho_RegionUnion);
            HOperatorSet.GenEmptyObj(out ho_SortedRegions);
            HOperatorSet.GenEmptyObj(out ho_ObjectSelected);
            HOperatorSet.GenEmptyObj(out ho_RakeRegions);
            HOperatorSet.GenEmptyObj(out ho_BaseLine);
            HOperatorSet.GenEmptyObj(out ho_RakeRegions2);
            HOperatorSet.GenEmptyObj(out ho_ImageAffineTrans);
            HOperatorSet.GenEmptyObj(out ho_RegionAffineTrans);
            HOperatorSet.GenEmptyObj(out ho_ImageReducedTrans);
            HOperatorSet.GenEmptyObj(out ho_ImageScaled);
            HOperatorSet.GenEmptyObj(out ho_RegionDilation);
            HOperatorSet.GenEmptyObj(out ho_RegionDilationUnion);
            HOperatorSet.GenEmptyObj(out ho_RegionErosion);
            HOperatorSet.GenEmptyObj(out ho_RegionOpening);
            HOperatorSet.GenEmptyObj(out ho_RegionOpening1);
            HOperatorSet.GenEmptyObj(out ho_RegionRect);
            HOperatorSet.GenEmptyObj(out ho_RegionErosionH);
            HOperatorSet.GenEmptyObj(out ho_RegionErosionV);
            HOperatorSet.GenEmptyObj(out ho_RegionCenter);
            HOperatorSet.GenEmptyObj(out ho_RegionWingArea);
            HOperatorSet.GenEmptyObj(out ho_ImageWingArea);
            HOperatorSet.GenEmptyObj(out ho_RegionWing);
            HOperatorSet.GenEmptyObj(out ho_ConnectedWings);
            HOperatorSet.GenEmptyObj(out ho_SelectedWings);
            HOperatorSet.GenEmptyObj(out ho_WingUnion);
            HOperatorSet.GenEmptyObj(out ho_WingIntersection);
            HOperatorSet.GenEmptyObj(out ho_WingOutside);
            HOperatorSet.GenEmptyObj(out ho_Cross);
            HOperatorSet.GenEmptyObj(out ho_SortedWings);
            HOperatorSet.GenEmptyObj(out ho_WingSelected);
            HOperatorSet.GenEmptyObj(out ho_WingFillUp);
            HOperatorSet.GenEmptyObj(out ho_WingOpening);
            HOperatorSet.GenEmptyObj(out ho_WingOpening1);
            HOperatorSet.GenEmptyObj(out ho_WingConnected);
            HOperatorSet.GenEmptyObj(out ho_WingMax);
            HOperatorSet.GenEmptyObj(out ho_WingCenterCross);
            HOperatorSet.GenEmptyObj(out ho_RakeRegionsLeft);
            HOperatorSet.GenEmptyObj(out ho_LineLeft);
            HOperatorSet.GenEmptyObj(out ho_CrossLeft1);
            HOperatorSet.GenEmptyObj(out ho_CrossLeft2);
            HOperatorSet.GenEmptyObj(out ho_InnerCross);
            HOperatorSet.GenEmptyObj(out ho_RakeRegionsRight);
            HOperatorSet.GenEmptyObj(out ho_LineRight);
            HOperatorSet.GenEmptyObj(out ho_CrossRight1);
            HOperatorSet.GenEmptyObj(out ho_CrossRight2);
            HOperatorSet.GenEmptyObj(out ho_LeftCross);
            HOperatorSet.GenEmptyObj(out ho_MiddleCross);
            HOperatorSet.GenEmptyObj(out ho_RightCross);
            try
            {
                ho_Image.Dispose();
                // The bitmap is turned into a HALCON image by the project's converter. The empty
                // placeholder is disposed first so it is not leaked when the variable is
                // overwritten.
                ho_Image = OBTENEXVision.ConvertGrabImage(InputImg);
                // hv_Distances collects the corner-to-line distances of both wing passes, two per
                // wing, and must start empty on each call.
                hv_Distances = new HTuple();

                //寻找产品
                ho_Region.Dispose();
                // Every pixel with gray 35 or above counts as product. Its area and centre of
                // gravity (Row, Column) become the pivot for every later rotation and for the rake
                // positions.
                HOperatorSet.Threshold(ho_Image, out ho_Region, 35, 255);
                HOperatorSet.AreaCenter(ho_Region, out hv_Area, out hv_Row, out hv_Column);
                // Fewer than 50000 such pixels means no product was found. The else branch then
                // sets only nofindproduct, and the method still returns true.
                if ((int)(new HTuple(hv_Area.TupleGreaterEqual(50000))) != 0)
                {
                    ho_ImageReduced.Dispose();
                    HOperatorSet.ReduceDomain(ho_Image, ho_Region, out ho_ImageReduced);
                    ho_RegionBright.Dispose();
                    // Inside the product, gray 130 and above marks bright parts. Connected parts
                    // with an area of 25000 to 60000 pixels and a rectangularity of 0.88 to 1 are
                    // kept.
                    HOperatorSet.Threshold(ho_ImageReduced, out ho_RegionBright, 130, 255);
                    ho_ConnectedRegions.Dispose();
                    HOperatorSet.Connection(ho_RegionBright, out ho_ConnectedRegions);
                    ho_SelectedRegions.Dispose();
                    HOperatorSet.SelectShape(ho_ConnectedRegions, out ho_SelectedRegions,
                        ((new HTuple("area")).TupleConcat("rectangularity")), "and", ((new HTuple(25000)).TupleConcat(
                        0.88)), ((new HTuple(60000)).TupleConcat(1)));
                    ho_RegionUnion.Dispose();
                    HOperatorSet.Union1(ho_SelectedRegions, out ho_RegionUnion);
                    HOperatorSet.AreaCenter(ho_RegionUnion, out hv_AreaUnion, out hv_RowUnion, out hv_ColumnUnion);
                    ho_SortedRegions.Dispose();
                    // SortRegion in 'character' mode, ascending, by row, puts the parts in reading
                    // order. The first part's centre column, ColumnFirst, drives the choice of
                    // orientation below.
                    HOperatorSet.SortRegion(ho_SelectedRegions, out ho_SortedRegions, "character", "true", "row");
                    // ColumnFirst is set only when some part passed the shape filter; otherwise it
                    // stays the empty tuple it was created as.
                    if ((int)(new HTuple(hv_AreaUnion.TupleGreater(0))) != 0)
                    {
                        ho_ObjectSelected.Dispose();
                        HOperatorSet.SelectObj(ho_SortedRegions, out ho_ObjectSelected, 1);
                        HOperatorSet.AreaCenter(ho_ObjectSelected, out hv_AreaFirst, out hv_RowFirst, out hv_ColumnFirst);
                    }

                    //用边缘直线摆正产品
                    if ((int)(new HTuple(((hv_ColumnUnion - 100)).TupleGreaterEqual(hv_ColumnFirst))) != 0)
                    {
                        // This branch runs when the first bright part lies at least 100 columns
                        // left of the centre of all bright parts; for example ColumnUnion 600 and
                        // ColumnFirst 480 pass, since 500 >= 480. One rake of 30 sections is laid
                        // 400 rows above the product centre, from Column+400 to Column-400. Each
                        // profile is 200 long with sigma 1 and threshold 10, and the first rising
                        // edge is kept.
                        ho_RakeRegions.Dispose();
                        rake(ho_Image, out ho_RakeRegions, 30, 200, 15, 1, 10, "positive", "first",
                            hv_Row - 400, hv_Column + 400, hv_Row - 400, hv_Column - 400, out hv_RakeRows,
                            out hv_RakeCols);
                        ho_BaseLine.Dispose();
                        // The line fitted through the rake edges serves as the reference edge of
                        // the product.
                        pts_to_best_line(out ho_BaseLine, hv_RakeRows, hv_RakeCols, new HTuple(hv_RakeCols.TupleLength()),
                            out hv_LineRow1, out hv_LineCol1, out hv_LineRow2, out hv_LineCol2);
                        // LinePosition returns the line's angle in LinePhi. Rotating by -LinePhi
                        // about the product centre (Row, Column) makes that edge horizontal, and
                        // Orientation 1 records this rotation so it can be undone later.
                        HOperatorSet.LinePosition(hv_LineRow1, hv_LineCol1, hv_LineRow2, hv_LineCol2,
                            out hv_LineCenterRow, out hv_LineCenterCol, out hv_LineLength, out hv_LinePhi);
                        HOperatorSet.VectorAngleToRigid(hv_Row, hv_Column, 0, hv_Row, hv_Column, -hv_LinePhi,
                            out hv_HomMat2D);
                        hv_Orientation = 1;
                    }
                    else
                    {
                        // Otherwise two shorter rakes at the same height cover columns Column-180
                        // to Column-400 and Column+350 to Column+150. This leaves out the band
                        // between Column-180 and Column+150, and the points of both rakes are
                        // merged before fitting.
                        ho_RakeRegions.Dispose();
                        rake(ho_Image, out ho_RakeRegions, 30, 200, 15, 1, 10, "positive", "first",
                            hv_Row - 400, hv_Column - 180, hv_Row - 400, hv_Column - 400, out hv_RakeRows,
                            out hv_RakeCols);
                        ho_RakeRegions2.Dispose();
                        rake(ho_Image, out ho_RakeRegions2, 30, 200, 15, 1, 10, "positive", "first",
                            hv_Row - 400, hv_Column + 350, hv_Row - 400, hv_Column + 150, out hv_RakeRows2,
                            out hv_RakeCols2);
                        HOperatorSet.TupleConcat(hv_RakeRows, hv_RakeRows2, out hv_AllRows);
                        HOperatorSet.TupleConcat(hv_RakeCols, hv_RakeCols2, out hv_AllCols);
                        ho_BaseLine.Dispose();
                        pts_to_best_line(out ho_BaseLine, hv_AllRows, hv_AllCols, new HTuple(hv_AllRows.TupleLength()),
                            out hv_LineRow1, out hv_LineCol1, out hv_LineRow2, out hv_LineCol2);
                        HOperatorSet.LinePosition(hv_LineRow1, hv_LineCol1, hv_LineRow2, hv_LineCol2,
                            out hv_LineCenterRow, out hv_LineCenterCol, out hv_LineLength, out hv_LinePhi);
                        // The extra 90 degrees turns the image a quarter turn further than in the
                        // first branch, so here the fitted edge ends up vertical; Orientation 2
                        // records this rotation.
                        HOperatorSet.VectorAngleToRigid(hv_Row, hv_Column, 0, hv_Row, hv_Column, -hv_LinePhi + (new HTuple(90)).TupleRad(),
                            out hv_HomMat2D);
                        hv_Orientation = 2;
                    }
                    ho_ImageAffineTrans.Dispose();
                    // Image and product region are rotated with the same matrix. The 'false'
                    // adaptation keeps the output image the same size as the input, so rotated
                    // coordinates stay in the frame of the pivot (Row, Column).
                    HOperatorSet.AffineTransImage(ho_Image, out ho_ImageAffineTrans, hv_HomMat2D,
                        "constant", "false");
                    ho_RegionAffineTrans.Dispose();
                    HOperatorSet.AffineTransRegion(ho_Region, out ho_RegionAffineTrans, hv_HomMat2D,
                        "false");
                    ho_ImageReducedTrans.Dispose();
                    HOperatorSet.ReduceDomain(ho_ImageAffineTrans, ho_RegionAffineTrans, out ho_ImageReducedTrans);
                    ho_ImageScaled.Dispose();
                    // Gray 50 to 80 of the rotated product is stretched to 0 to 255; the wing
                    // rakes below measure on this high-contrast image rather than on the raw one.
                    scale_image_range(ho_ImageReducedTrans, out ho_ImageScaled, 50, 80);

                    ho_RegionDilation.Dispose();
                    // Dilating the region and then eroding the union with a radius-30 circle
                    // closes gaps up to about 60 pixels wide, merging the product parts into one
                    // region.
                    HOperatorSet.DilationCircle(ho_RegionAffineTrans, out ho_RegionDilation, 30);
                    ho_RegionDilationUnion.Dispose();
                    HOperatorSet.Union1(ho_RegionDilation, out ho_RegionDilationUnion);
                    ho_RegionErosion.Dispose();
                    HOperatorSet.ErosionCircle(ho_RegionDilationUnion, out ho_RegionErosion, 30);
                    ho_RegionOpening.Dispose();
                    // Opening with a 200x1 rectangle removes parts narrower than 200 columns, and
                    // the following 1x400 opening removes parts shorter than 400 rows, leaving the
                    // solid body.
                    HOperatorSet.OpeningRectangle1(ho_RegionErosion, out ho_RegionOpening, 200,
                        1);
                    ho_RegionOpening1.Dispose();
                    HOperatorSet.OpeningRectangle1(ho_RegionOpening, out ho_RegionOpening1, 1,
                        400);
                    ho_RegionRect.Dispose();
                    // ShapeTrans 'rectangle1' replaces the body with its axis-parallel bounding
                    // rectangle, which in the rotated image is aligned with the product.
                    HOperatorSet.ShapeTrans(ho_RegionOpening1, out ho_RegionRect, "rectangle1");
                    ho_RegionErosionH.Dispose();
                    // Eroding by 380x1 trims about 190 columns from each side, and eroding by
                    // 1x520 trims about 260 rows from top and bottom. The intersection of both
                    // results is the central rectangle ho_RegionCenter.
                    HOperatorSet.ErosionRectangle1(ho_RegionRect, out ho_RegionErosionH, 380, 1);
                    ho_RegionErosionV.Dispose();
                    HOperatorSet.ErosionRectangle1(ho_RegionRect, out ho_RegionErosionV, 1, 520);
                    ho_RegionCenter.Dispose();
                    HOperatorSet.Intersection(ho_RegionErosionH, ho_RegionErosionV, out ho_RegionCenter);
                    ho_RegionWingArea.Dispose();
                    // Removing the centre from the vertically eroded rectangle leaves two bands,
                    // left and right of the centre, in which the wings are searched.
                    HOperatorSet.Difference(ho_RegionErosionV, ho_RegionCenter, out ho_RegionWingArea);
                    ho_ImageWingArea.Dispose();
                    HOperatorSet.ReduceDomain(ho_ImageAffineTrans, ho_RegionWingArea, out ho_ImageWingArea);
                    ho_RegionWing.Dispose();
                    // Wings are the bright areas, gray 130 and above, in those bands, filtered
                    // with the same area and rectangularity limits as the product parts.
                    HOperatorSet.Threshold(ho_ImageWingArea, out ho_RegionWing, 130, 255);
                    ho_ConnectedWings.Dispose();
                    HOperatorSet.Connection(ho_RegionWing, out ho_ConnectedWings);
                    ho_SelectedWings.Dispose();
                    HOperatorSet.SelectShape(ho_ConnectedWings, out ho_SelectedWings,
                        ((new HTuple("area")).TupleConcat("rectangularity")), "and", ((new HTuple(25000)).TupleConcat(
                        0.88)), ((new HTuple(60000)).TupleConcat(1)));

                    //翼片数量、位置、尺寸检测
                    HOperatorSet.CountObj(ho_SelectedWings, out hv_WingNumber);
                    // The wing count picks the path. No wing goes to the else branch below,
                    // exactly one wing is an NG, and two or more go on to the overflow and size
                    // checks.
                    if ((int)(new HTuple(hv_WingNumber.TupleGreater(0))) != 0)
                    {
                        if ((int)(new HTuple(hv_WingNumber.TupleEqual(1))) != 0)
                        {
                            NGMsg = "翼片缺失NG";
                            product2DIsOK = false;
                        }
                        else
                        {
                            ho_WingUnion.Dispose();
                            HOperatorSet.Union1(ho_SelectedWings, out ho_WingUnion);
                            ho_WingIntersection.Dispose();
                            HOperatorSet.Intersection(ho_WingUnion, ho_RegionWingArea, out ho_WingIntersection);
                            ho_WingOutside.Dispose();
                            HOperatorSet.Difference(ho_WingUnion, ho_WingIntersection, out ho_WingOutside);
                            HOperatorSet.AreaCenter(ho_WingOutside, out hv_OutsideArea, out hv_OutsideRow, out hv_OutsideCol);
                            // Wing pixels that do not lie in ho_RegionWingArea are measured. More
                            // than 1000 of them is an NG, and in that case the size check is
                            // skipped.
                            if ((int)(new HTuple(hv_OutsideArea.TupleGreater(1000))) != 0)
                            {
                                NGMsg = "翼片超出凹槽NG";
                                product2DIsOK = false;
                            }
                            else
                            {
                                // The central rectangle, shortened by 30 pixels along Len1, gives
                                // four corners with rows in CenterCornerY and columns in
                                // CenterCornerX. Corners 3 and 0, and corners 1 and 2, are the
                                // ends of the two rake lines used below.
                                HOperatorSet.SmallestRectangle2(ho_RegionCenter, out hv_CenterRow, out hv_CenterCol,
                                    out hv_CenterPhi, out hv_CenterLen1, out hv_CenterLen2);
                                get_rectangle2_coners(hv_CenterLen1 - 30, hv_CenterLen2, hv_CenterPhi, hv_CenterCol,
                                    hv_CenterRow, out hv_CenterCornerY, out hv_CenterCornerX, out hv_CenterLineY, out hv_CenterLineX);
                                ho_Cross.Dispose();
                                HOperatorSet.GenCrossContourXld(out ho_Cross, hv_CenterCornerY.TupleSelect(0),
                                    hv_CenterCornerX.TupleSelect(0), 60, hv_CenterPhi);
                                ho_Cross.Dispose();
                                HOperatorSet.GenCrossContourXld(out ho_Cross, hv_CenterCornerY.TupleSelect(1),
                                    hv_CenterCornerX.TupleSelect(1), 60, hv_CenterPhi);
                                ho_Cross.Dispose();
                                HOperatorSet.GenCrossContourXld(out ho_Cross, hv_CenterCornerY.TupleSelect(2),
                                    hv_CenterCornerX.TupleSelect(2), 60, hv_CenterPhi);
                                ho_Cross.Dispose();
                                HOperatorSet.GenCrossContourXld(out ho_Cross, hv_CenterCornerY.TupleSelect(3),
                                    hv_CenterCornerX.TupleSelect(3), 60, hv_CenterPhi);

                                ho_SortedWings.Dispose();
                                // Wings are put in reading order and the loop handles only the
                                // first two. The branches below treat wing 1 as the left wing and
                                // wing 2 as the right wing, and any further wings are not
                                // examined.
                                HOperatorSet.SortRegion(ho_SelectedWings, out ho_SortedWings, "character",
                                    "true", "row");
                                for (hv_WingIndex = 1; (int)hv_WingIndex <= 2; hv_WingIndex = (int)hv_WingIndex + 1)
                                {
                                    ho_WingSelected.Dispose();
                                    HOperatorSet.SelectObj(ho_SortedWings, out ho_WingSelected, hv_WingIndex);
                                    ho_WingFillUp.Dispose();
                                    // Holes are filled, then 1x50 and 50x1 openings remove parts
                                    // thinner than 50 pixels in either direction, and the piece
                                    // with the largest area is kept as the wing body.
                                    HOperatorSet.FillUp(ho_WingSelected, out ho_WingFillUp);
                                    ho_WingOpening.Dispose();
                                    HOperatorSet.OpeningRectangle1(ho_WingFillUp, out ho_WingOpening, 1, 50);
                                    ho_WingOpening1.Dispose();
                                    HOperatorSet.OpeningRectangle1(ho_WingOpening, out ho_WingOpening1, 50, 1);
                                    ho_WingConnected.Dispose();
                                    HOperatorSet.Connection(ho_WingOpening1, out ho_WingConnected);
                                    ho_WingMax.Dispose();
                                    HOperatorSet.SelectShapeStd(ho_WingConnected, out ho_WingMax, "max_area", 70);
                                    // SmallestRectangle2 gives the wing's oriented box. Passing
                                    // its column as X and row as Y keeps the corner order of
                                    // get_rectangle2_coners, with rows in WingCornerY.
                                    HOperatorSet.SmallestRectangle2(ho_WingMax, out hv_WingRow, out hv_WingCol,
                                        out hv_WingPhi, out hv_WingLen1, out hv_WingLen2);
                                    ho_WingCenterCross.Dispose();
                                    HOperatorSet.GenCrossContourXld(out ho_WingCenterCross, hv_WingRow, hv_WingCol,
                                        30, hv_WingPhi);
                                    get_rectangle2_coners(hv_WingLen1, hv_WingLen2, hv_WingPhi, hv_WingCol,
                                        hv_WingRow, out hv_WingCornerY, out hv_WingCornerX, out hv_WingLineY, out hv_WingLineX);
                                    ho_Cross.Dispose();
                                    HOperatorSet.GenCrossContourXld(out ho_Cross, hv_WingCornerY.TupleSelect(0),
                                        hv_WingCornerX.TupleSelect(0), 60, hv_CenterPhi);
                                    ho_Cross.Dispose();
                                    HOperatorSet.GenCrossContourXld(out ho_Cross, hv_WingCornerY.TupleSelect(1),
                                        hv_WingCornerX.TupleSelect(1), 60, hv_CenterPhi);
                                    ho_Cross.Dispose();
                                    HOperatorSet.GenCrossContourXld(out ho_Cross, hv_WingCornerY.TupleSelect(2),
                                        hv_WingCornerX.TupleSelect(2), 60, hv_CenterPhi);
                                    ho_Cross.Dispose();
                                    HOperatorSet.GenCrossContourXld(out ho_Cross, hv_WingCornerY.TupleSelect(3),
                                        hv_WingCornerX.TupleSelect(3), 60, hv_CenterPhi);
                                    // Each corner column is divided by the wing's centre column
                                    // and truncated. This gives 1 for corners at or right of the
                                    // centre and 0 for corners left of it, as long as columns stay
                                    // below twice the centre. Example: centre 300 with corners at
                                    // 280 and 320 gives 0.93 and 1.07, so sides 0 and 1.
                                    HOperatorSet.TupleDiv(hv_WingCornerX, hv_WingCol, out hv_CornerRatio);
                                    hv_CornerSide = hv_CornerRatio.TupleInt();
                                    if ((int)(new HTuple(hv_WingIndex.TupleEqual(1))) != 0)
                                    {
                                        // For wing 1 the rake runs along the centre rectangle's
                                        // edge from corner 3 to corner 0 on the stretched image,
                                        // with 15 sections of 50-pixel profiles, keeping the last
                                        // falling edge in each. The line fitted to those edges is
                                        // the reference for this wing.
                                        ho_RakeRegionsLeft.Dispose();
                                        rake(ho_ImageScaled, out ho_RakeRegionsLeft, 15, 50, 15, 1, 10, "negative",
                                            "last", hv_CenterCornerY.TupleSelect(3), hv_CenterCornerX.TupleSelect(3),
                                            hv_CenterCornerY.TupleSelect(0), hv_CenterCornerX.TupleSelect(0),
                                            out hv_LeftRakeRows, out hv_LeftRakeCols);
                                        ho_LineLeft.Dispose();
                                        pts_to_best_line(out ho_LineLeft, hv_LeftRakeRows, hv_LeftRakeCols,
                                            new HTuple(hv_LeftRakeCols.TupleLength()), out hv_LeftRow1, out hv_LeftCol1,
                                            out hv_LeftRow2, out hv_LeftCol2);
                                        // The corners with side 1, right of the wing centre, are
                                        // measured by perpendicular distance to the fitted line,
                                        // and both distances are appended. TupleFind returns
                                        // indices in ascending order, so they are taken in corner
                                        // order.
                                        HOperatorSet.TupleFind(hv_CornerSide, 1, out hv_CornerIndices);
                                        HOperatorSet.DistancePl(hv_WingCornerY.TupleSelect(hv_CornerIndices.TupleSelect(0)),
                                            hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(0)), hv_LeftRow1,
                                            hv_LeftCol1, hv_LeftRow2, hv_LeftCol2, out hv_LeftDist1);
                                        ho_CrossLeft1.Dispose();
                                        HOperatorSet.GenCrossContourXld(out ho_CrossLeft1, hv_WingCornerY.TupleSelect(
                                            hv_CornerIndices.TupleSelect(0)), hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(0)),
                                            30, 0.5);
                                        hv_Distances = hv_Distances.TupleConcat(hv_LeftDist1);
                                        HOperatorSet.DistancePl(hv_WingCornerY.TupleSelect(hv_CornerIndices.TupleSelect(1)),
                                            hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(1)), hv_LeftRow1,
                                            hv_LeftCol1, hv_LeftRow2, hv_LeftCol2, out hv_LeftDist2);
                                        ho_CrossLeft2.Dispose();
                                        HOperatorSet.GenCrossContourXld(out ho_CrossLeft2, hv_WingCornerY.TupleSelect(
                                            hv_CornerIndices.TupleSelect(1)), hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(1)),
                                            30, 0.5);
                                        hv_Distances = hv_Distances.TupleConcat(hv_LeftDist2);
                                        // Shrinking the wing box by 20 along Len1 and by 10 along
                                        // Len2 gives the inner corners that become the reported
                                        // left points.
                                        get_rectangle2_coners(hv_WingLen1 - 20, hv_WingLen2 - 10, hv_WingPhi, hv_WingCol,
                                            hv_WingRow, out hv_LeftInnerY, out hv_LeftInnerX, out hv_InnerLineY, out hv_InnerLineX);
                                        ho_InnerCross.Dispose();
                                        HOperatorSet.GenCrossContourXld(out ho_InnerCross, hv_LeftInnerY, hv_LeftInnerX,
                                            30, 0.5);
                                    }
                                    else
                                    {
                                        ho_RakeRegionsRight.Dispose();
                                        // For wing 2 the rake runs along the centre rectangle from
                                        // corner 1 to corner 2, with threshold 5 instead of 10, so
                                        // weaker edges are accepted.
                                        rake(ho_ImageScaled, out ho_RakeRegionsRight, 15, 50, 15, 1, 5, "negative",
                                            "last", hv_CenterCornerY.TupleSelect(1), hv_CenterCornerX.TupleSelect(1),
                                            hv_CenterCornerY.TupleSelect(2), hv_CenterCornerX.TupleSelect(2),
                                            out hv_RightRakeRows, out hv_RightRakeCols);
                                        ho_LineRight.Dispose();
                                        pts_to_best_line(out ho_LineRight, hv_RightRakeRows, hv_RightRakeCols,
                                            new HTuple(hv_RightRakeCols.TupleLength()), out hv_RightRow1, out hv_RightCol1,
                                            out hv_RightRow2, out hv_RightCol2);
                                        // Here the corners left of the wing centre, side 0, are
                                        // used. Index 1 is measured before index 0, so these
                                        // distances are appended in reverse corner order.
                                        HOperatorSet.TupleFind(hv_CornerSide, 0, out hv_CornerIndices);
                                        HOperatorSet.DistancePl(hv_WingCornerY.TupleSelect(hv_CornerIndices.TupleSelect(1)),
                                            hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(1)), hv_RightRow1,
                                            hv_RightCol1, hv_RightRow2, hv_RightCol2, out hv_RightDist1);
                                        ho_CrossRight1.Dispose();
                                        HOperatorSet.GenCrossContourXld(out ho_CrossRight1, hv_WingCornerY.TupleSelect(
                                            hv_CornerIndices.TupleSelect(1)), hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(1)),
                                            30, 0.5);
                                        hv_Distances = hv_Distances.TupleConcat(hv_RightDist1);
                                        HOperatorSet.DistancePl(hv_WingCornerY.TupleSelect(hv_CornerIndices.TupleSelect(0)),
                                            hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(0)), hv_RightRow1,
                                            hv_RightCol1, hv_RightRow2, hv_RightCol2, out hv_RightDist2);
                                        ho_CrossRight2.Dispose();
                                        HOperatorSet.GenCrossContourXld(out ho_CrossRight2, hv_WingCornerY.TupleSelect(
                                            hv_CornerIndices.TupleSelect(0)), hv_WingCornerX.TupleSelect(hv_CornerIndices.TupleSelect(0)),
                                            30, 0.5);
                                        hv_Distances = hv_Distances.TupleConcat(hv_RightDist2);
                                        // The right inner points are built the same way, from the
                                        // wing box shrunk by 20 and 10.
                                        get_rectangle2_coners(hv_WingLen1 - 20, hv_WingLen2 - 10, hv_WingPhi, hv_WingCol,
                                            hv_WingRow, out hv_RightInnerY, out hv_RightInnerX, out hv_InnerLineY, out hv_InnerLineX);
                                        ho_InnerCross.Dispose();
                                        HOperatorSet.GenCrossContourXld(out ho_InnerCross, hv_RightInnerY, hv_RightInnerX,
                                            30, 0.5);
                                    }
                                }
                                // Each distance is divided by 55 and truncated. A quotient of
                                // exactly 1, which is a distance from 55 up to but not including
                                // 110 pixels, flags the wing size as NG. Example: 40 gives 0 and
                                // passes, 60 gives 1 and is flagged.
                                HOperatorSet.TupleDiv(hv_Distances, 55, out hv_DistanceRatio);
                                HOperatorSet.TupleInt(hv_DistanceRatio, out hv_DistanceInt);
                                HOperatorSet.TupleFind(hv_DistanceInt, 1, out hv_OverSizeIndices);
                                // TupleFind returns -1 when no element matches, so any other
                                // result means at least one distance fell in that band.
                                if ((int)(new HTuple(hv_OverSizeIndices.TupleNotEqual(-1))) != 0)
                                {
                                    NGMsg = "翼片尺寸不良NG";
                                    product2DIsOK = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Zero wings is an NG with its own message.
                        NGMsg = "缺少两个翼片";
                        product2DIsOK = false;
                    }

                    //将点变换回原图坐标
                    if ((int)(new HTuple(hv_Orientation.TupleEqual(1))) != 0)
                    {
                        // The back transform rotates by the opposite angle about the same pivot
                        // (Row, Column), undoing whichever rotation hv_Orientation recorded.
                        HOperatorSet.VectorAngleToRigid(hv_Row, hv_Column, -hv_LinePhi, hv_Row, hv_Column,
                            0, out hv_HomMat2DBack);
                    }
                    else
                    {
                        HOperatorSet.VectorAngleToRigid(hv_Row, hv_Column, -hv_LinePhi + (new HTuple(90)).TupleRad(),
                            hv_Row, hv_Column, 0, out hv_HomMat2DBack);
                    }
                    // Left inner points, centre corners and right inner points are mapped back
                    // into original image coordinates. The crosses built from them are not read
                    // again in this method.
                    HOperatorSet.AffineTransPixel(hv_HomMat2DBack, hv_LeftInnerY, hv_LeftInnerX, out hv_LeftRows,
                        out hv_LeftCols);
                    ho_LeftCross.Dispose();
                    HOperatorSet.GenCrossContourXld(out ho_LeftCross, hv_LeftRows, hv_LeftCols, 30, hv_LinePhi);
                    HOperatorSet.AffineTransPixel(hv_HomMat2DBack, hv_CenterCornerY, hv_CenterCornerX, out hv_MiddleRows,
                        out hv_MiddleCols);
                    ho_MiddleCross.Dispose();
                    HOperatorSet.GenCrossContourXld(out ho_MiddleCross, hv_MiddleRows, hv_MiddleCols, 30, hv_LinePhi);
                    HOperatorSet.AffineTransPixel(hv_HomMat2DBack, hv_RightInnerY, hv_RightInnerX, out hv_RightRows,
                        out hv_RightCols);
                    ho_RightCross.Dispose();
                    HOperatorSet.GenCrossContourXld(out ho_RightCross, hv_RightRows, hv_RightCols, 30, hv_LinePhi);

                    // The point arrays are filled only when left inner points exist. On paths
                    // where the wing loop never ran, the arrays keep the zeros set at the start.
                    if ((int)(new HTuple((new HTuple(hv_LeftCols.TupleLength())).TupleGreater(0))) != 0)
                    {
                        // X arrays receive rows and Y arrays receive columns. Convert.ToInt32 on a
                        // double rounds to the nearest integer with ties to even, so 12.5 becomes
                        // 12 and 13.5 becomes 14.
                        LYPoint[0] = Convert.ToInt32(hv_LeftCols[0].D);
                        LYPoint[1] = Convert.ToInt32(hv_LeftCols[1].D);
                        LYPoint[2] = Convert.ToInt32(hv_LeftCols[2].D);
                        LYPoint[3] = Convert.ToInt32(hv_LeftCols[3].D);
                        LXPoint[0] = Convert.ToInt32(hv_LeftRows[0].D);
                        LXPoint[1] = Convert.ToInt32(hv_LeftRows[1].D);
                        LXPoint[2] = Convert.ToInt32(hv_LeftRows[2].D);
                        LXPoint[3] = Convert.ToInt32(hv_LeftRows[3].D);
                        RYPoint[0] = Convert.ToInt32(hv_RightCols[0].D);
                        RYPoint[1] = Convert.ToInt32(hv_RightCols[1].D);
                        RYPoint[2] = Convert.ToInt32(hv_RightCols[2].D);
                        RYPoint[3] = Convert.ToInt32(hv_RightCols[3].D);
                        RXPoint[0] = Convert.ToInt32(hv_RightRows[0].D);
                        RXPoint[1] = Convert.ToInt32(hv_RightRows[1].D);
                        RXPoint[2] = Convert.ToInt32(hv_RightRows[2].D);
                        RXPoint[3] = Convert.ToInt32(hv_RightRows[3].D);
                        MYPoint[0] = Convert.ToInt32(hv_MiddleCols[0].D);
                        MYPoint[1] = Convert.ToInt32(hv_MiddleCols[1].D);
                        MYPoint[2] = Convert.ToInt32(hv_MiddleCols[2].D);
                        MYPoint[3] = Convert.ToInt32(hv_MiddleCols[3].D);
                        MXPoint[0] = Convert.ToInt32(hv_MiddleRows[0].D);
                        MXPoint[1] = Convert.ToInt32(hv_MiddleRows[1].D);
                        MXPoint[2] = Convert.ToInt32(hv_MiddleRows[2].D);
                        MXPoint[3] = Convert.ToInt32(hv_MiddleRows[3].D);
                    }
                }
                else
                {
                    nofindproduct = true;
                }

                // The normal path releases every iconic object, including the contours built only
                // for display; the values already copied into the int arrays are unaffected.
                ho_Image.Dispose();
                ho_Region.Dispose();
                ho_ImageReduced.Dispose();
                ho_RegionBright.Dispose();
                ho_ConnectedRegions.Dispose();
                ho_SelectedRegions.Dispose();
                ho_RegionUnion.Dispose();
                ho_SortedRegions.Dispose();
                ho_ObjectSelected.Dispose();
                ho_RakeRegions.Dispose();
                ho_BaseLine.Dispose();
                ho_RakeRegions2.Dispose();
                ho_ImageAffineTrans.Dispose();
                ho_RegionAffineTrans.Dispose();
                ho_ImageReducedTrans.Dispose();
                ho_ImageScaled.Dispose();
                ho_RegionDilation.Dispose();
                ho_RegionDilationUnion.Dispose();
                ho_RegionErosion.Dispose();
                ho_RegionOpening.Dispose();
                ho_RegionOpening1.Dispose();
                ho_RegionRect.Dispose();
                ho_RegionErosionH.Dispose();
                ho_RegionErosionV.Dispose();
                ho_RegionCenter.Dispose();
                ho_RegionWingArea.Dispose();
                ho_ImageWingArea.Dispose();
                ho_RegionWing.Dispose();
                ho_ConnectedWings.Dispose();
                ho_SelectedWings.Dispose();
                ho_WingUnion.Dispose();
                ho_WingIntersection.Dispose();
                ho_WingOutside.Dispose();
                ho_Cross.Dispose();
                ho_SortedWings.Dispose();
                ho_WingSelected.Dispose();
                ho_WingFillUp.Dispose();
                ho_WingOpening.Dispose();
                ho_WingOpening1.Dispose();
                ho_WingConnected.Dispose();
                ho_WingMax.Dispose();
                ho_WingCenterCross.Dispose();
                ho_RakeRegionsLeft.Dispose();
                ho_LineLeft.Dispose();
                ho_CrossLeft1.Dispose();
                ho_CrossLeft2.Dispose();
                ho_InnerCross.Dispose();
                ho_RakeRegionsRight.Dispose();
                ho_LineRight.Dispose();
                ho_CrossRight1.Dispose();
                ho_CrossRight2.Dispose();
                ho_LeftCross.Dispose();
                ho_MiddleCross.Dispose();
                ho_RightCross.Dispose();

                // True here means the analysis ran to completion, not that the product passed.
                return true;
            }
            catch (HalconException HDevExpDefaultException)
            {
                // The error path releases the same objects before reporting failure.
                ho_Image.Dispose();
                ho_Region.Dispose();
                ho_ImageReduced.Dispose();
                ho_RegionBright.Dispose();
                ho_ConnectedRegions.Dispose();
                ho_SelectedRegions.Dispose();
                ho_RegionUnion.Dispose();
                ho_SortedRegions.Dispose();
                ho_ObjectSelected.Dispose();
                ho_RakeRegions.Dispose();
                ho_BaseLine.Dispose();
                ho_RakeRegions2.Dispose();
                ho_ImageAffineTrans.Dispose();
                ho_RegionAffineTrans.Dispose();
                ho_ImageReducedTrans.Dispose();
                ho_ImageScaled.Dispose();
                ho_RegionDilation.Dispose();
                ho_RegionDilationUnion.Dispose();
                ho_RegionErosion.Dispose();
                ho_RegionOpening.Dispose();
                ho_RegionOpening1.Dispose();
                ho_RegionRect.Dispose();
                ho_RegionErosionH.Dispose();
                ho_RegionErosionV.Dispose();
                ho_RegionCenter.Dispose();
                ho_RegionWingArea.Dispose();
                ho_ImageWingArea.Dispose();
                ho_RegionWing.Dispose();
                ho_ConnectedWings.Dispose();
                ho_SelectedWings.Dispose();
                ho_WingUnion.Dispose();
                ho_WingIntersection.Dispose();
                ho_WingOutside.Dispose();
                ho_Cross.Dispose();
                ho_SortedWings.Dispose();
                ho_WingSelected.Dispose();
                ho_WingFillUp.Dispose();
                ho_WingOpening.Dispose();
                ho_WingOpening1.Dispose();
                ho_WingConnected.Dispose();
                ho_WingMax.Dispose();
                ho_WingCenterCross.Dispose();
                ho_RakeRegionsLeft.Dispose();
                ho_LineLeft.Dispose();
                ho_CrossLeft1.Dispose();
                ho_CrossLeft2.Dispose();
                ho_InnerCross.Dispose();
                ho_RakeRegionsRight.Dispose();
                ho_LineRight.Dispose();
                ho_CrossRight1.Dispose();
                ho_CrossRight2.Dispose();
                ho_LeftCross.Dispose();
                ho_MiddleCross.Dispose();
                ho_RightCross.Dispose();

                // The exception text goes to errStr. Flags, message and point arrays keep whatever
                // was written before the error, so product2DIsOK may already be false.
                errStr = HDevExpDefaultException.ToString();
                return false;

            }
        }
    }
}
