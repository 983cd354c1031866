/*
 * Builds the layout of a power-meter results table for the page's data key: one row per fiber and
 * one column per wavelength in each direction, with a fiber-number column at the left. SizeElement
 * does all the work, filling BaseRects with keyed cell rectangles and texts that the base table
 * then draws. It scans the report twice, first to learn which fibers, wavelengths and directions
 * exist, then to place each reading in its row and column. When no report exists for the key,
 * sizing falls through to the base table.
 */
namespace Jalvinor.TRM.TRMPreview
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using PdfSharp;
    using PdfSharp.Pdf;
    using PdfSharp.Drawing;

    using Jalvinor.CF.AutoTest.Logic;
    using Jalvinor.CF.TestData;
    using Jalvinor.CF.OTDR.Logic;

    public class OPM_Table: BaseTable
    {
        #region BaseTable
        internal override void SizeElement(PdfSharp.Drawing.XGraphics xgr)
        {
            this.CopyTopLevelElement(this);
            this.Key = Doc.GetPageKey(this.DataIndex);
            this.BaseRects.Clear();

            if (Doc.OPMReports.ContainsKey(this.Key))
            {
                // Sizes through the base first while the content rectangle is still unset, since
                // every cell below is placed from its width.
                if (this.ContentRect.Width < 0) base.SizeElement(xgr);

                // The height of one measured line of text serves as the row height throughout the
                // table.
                SizeF DataSize = XConvert.MeasureString(xgr, "Fiber", this.Font, (int)this.Width);

                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Center;

				// The header band is two text rows tall: direction titles on top and wavelength
				// captions beneath them.
				RectangleF rectFiber = new RectangleF(5,5,ContentRect.Width - 10,DataSize.Height * 2);

                BaseRects.Add("Header",new CellItem(-1,rectFiber));
				
				bool fiberFound = false, existsAZ = false, existsZA = false;
				string units = string.Empty;
				bool isReference = false;
			
				// Only OPM readings count. A direction is shown in dB when any of its readings has
				// a valid reference and in dBm otherwise; units come from the first reading seen,
				// and one unknown reference is enough to add a note row at the end.
				for (int n = 0; n < Doc.OPMReports[Key].Items.Count; n++)
				{
					OPMItem item = Doc.OPMReports[Key].Items[n];
					if (item.MeasurementType == MeasurementType.OPM)
					{
						if (!FiberNumbers.Contains(item.FiberNumber))
                            FiberNumbers.Add(item.FiberNumber);
                        if (item.FiberNumber == Doc.CurrentTraceFiberNumber)
                            fiberFound = true;
						if (item.IsAZ)
						{
							if (!AZWavelengths.Contains(item.WaveLength)) 
                                AZWavelengths.Add(item.WaveLength);
                            existsAZ = existsAZ || MeasurementBase.IsValidReading(item.Reference);
						}
						else
						{
							if(!ZAWavelengths.Contains(item.WaveLength)) 
                                ZAWavelengths.Add(item.WaveLength);
                            existsZA = existsZA || MeasurementBase.IsValidReading(item.Reference);
						}
						if (units.Length == 0) units = item.WaveLengthUnits;
						if (item.UnknownReference) isReference = true;
					}
				}


                // In single-fiber mode, a report lacking the current trace's fiber collapses the
                // table to nothing.
                if (this.SingleFiber && !fiberFound){
                    this.SkipRenderBackground = true;
                    this.Height = 0;
                    this.Width = 0;
                    this.Text = string.Empty;
                    return;
                }


				// Sorting fixes column and row order, and the row indexes below refer to this
				// sorted fiber list.
				AZWavelengths.Sort();
				ZAWavelengths.Sort();
				FiberNumbers.Sort();
			
				RectangleF datarect = new RectangleF(rectFiber.Left,rectFiber.Top,DataSize.Width + 10,rectFiber.Height);


				BaseRects.Add("Fiber",new CellItem(-1,Properties.Resources.txtFiber_Num,System.Drawing.Brushes.LightGray,datarect));
				
				// With both directions present, the space right of the fiber column is split
				// evenly: a header 500 wide with a 60-wide fiber column gives two titles 220 wide
				// each.
				if (AZWavelengths.Count > 0  && ZAWavelengths.Count > 0)
				{
					datarect = new RectangleF(datarect.Left + datarect.Width,BaseRects["Header"].Rect.Top,(BaseRects["Header"].Rect.Width-datarect.Width)/2.0F,DataSize.Height);

					BaseRects.Add("AZTitle",new CellItem(-1,Properties.Resources.txtEnd1End2,System.Drawing.Brushes.LightGray,datarect));
					datarect.Offset(datarect.Width,0);
					BaseRects.Add("ZATitle",new CellItem(-1,Properties.Resources.txtEnd2End1,System.Drawing.Brushes.LightGray,datarect));
				}
				else if (AZWavelengths.Count > 0)
				{
					datarect = new RectangleF(datarect.Left + datarect.Width,BaseRects["Header"].Rect.Top,BaseRects["Header"].Rect.Width-datarect.Width,DataSize.Height);
					BaseRects.Add("AZTitle",new CellItem(-1,Properties.Resources.txtEnd1End2,System.Drawing.Brushes.LightGray,datarect));
				}
				else if (ZAWavelengths.Count > 0)
				{
					datarect = new RectangleF(datarect.Left + datarect.Width,BaseRects["Header"].Rect.Top,BaseRects["Header"].Rect.Width-datarect.Width,DataSize.Height);
					BaseRects.Add("ZATitle",new CellItem(-1,Properties.Resources.txtEnd2End1,System.Drawing.Brushes.LightGray,datarect));
				}
				
                datarect = new RectangleF(BaseRects["Header"].Rect.Left,BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height,BaseRects["Header"].Rect.Width,DataSize.Height);

                Height = BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height;
                //	Only want to put out a row for each fiber in an area, not all fibers in a cable/jacket

                if (SingleFiber){ 
                    // Picks the single row of the current trace's fiber, so only that fiber is
                    // shown.
                    for (int n = 0; n < FiberNumbers.Count; n++)
                        if (FiberNumbers[n] == Doc.CurrentTraceFiberNumber)
                        {
                            StartRow = n;
                            EndRow = StartRow + 1;
                        }
                }
                else
                {
                    // Negative bounds mean unset and default to every fiber.
                    if (StartRow < 0)
                        StartRow = 0;
                    if (EndRow < 0)
                        EndRow = FiberNumbers.Count;
                }

                // Maps each fiber number in the row range to its row index; readings for fibers
                // outside the range are skipped in the second pass.
                Dictionary<int, int> fiberDictionary = new Dictionary<int, int>();


				int rows = StartRow;
				for (int n = StartRow; n < EndRow; n++)
				{
					BaseRects.Add("Row_" + n.ToString(),new CellItem(n,"",datarect));
					datarect.Offset(0, DataSize.Height);
					Height += DataSize.Height;
                    fiberDictionary.Add(FiberNumbers[n], n);
					rows++;
				}

				// The note row follows the last fiber row, and EndRow grows to include it.
				if (isReference)
				{
                    datarect = new RectangleF(BaseRects["Header"].Rect.Left,Height,BaseRects["Header"].Rect.Width,DataSize.Height);

					BaseRects.Add("Row_" + rows.ToString(),new CellItem(rows,Properties.Resources.UnknownReferences,System.Drawing.Brushes.LightBlue,datarect));
					Height += DataSize.Height;
					EndRow += 1;
				}


                int temp = 5;
				Height += TopPadding + this.BottomPadding + temp;
                // Height is capped at MaxHeight only when the document may not grow elements.
                if (!Doc.AllowSizing)
                    Height = Math.Min(MaxHeight, Height);
				
				//	AZ Headres
				if (BaseRects.ContainsKey("AZTitle"))
				{
					datarect = BaseRects["AZTitle"].Rect;
					// Each direction title is split evenly among its wavelengths, with captions
					// one text row below it: a title 300 wide over three wavelengths gives
					// captions 100 wide.
					float fColWidth = datarect.Width/AZWavelengths.Count;
					datarect.Offset(0,DataSize.Height);
					datarect = new RectangleF(datarect.Left,datarect.Top,fColWidth,datarect.Height);
					for (int n = 0; n < AZWavelengths.Count; n++)
					{
						string s = AZWavelengths[n].ToString() + units + (existsAZ ? " (dB)" : " (dBm)");
						this.BaseRects.Add("AZCol_" + AZWavelengths[n].ToString(),new CellItem(-1,s,Brushes.LightGray,datarect));
						datarect.Offset(fColWidth,0);
					}
				}
				if (BaseRects.ContainsKey("ZATitle"))
				{
					datarect = BaseRects["ZATitle"].Rect;
					float fColWidth = datarect.Width/ZAWavelengths.Count;
					datarect.Offset(0,DataSize.Height);
					datarect = new RectangleF(datarect.Left,datarect.Top,fColWidth,datarect.Height);
					for (int n = 0; n < ZAWavelengths.Count; n++)
					{
						string s = ZAWavelengths[n].ToString() + units + (existsZA ? " (dB)" : " (dBm)");
						this.BaseRects.Add("ZACol_" + ZAWavelengths[n].ToString(),new CellItem(-1,s,Brushes.LightGray,datarect));
						datarect.Offset(fColWidth,0);
					}
				}

				// Second pass: each fiber's number cell is added once, and each reading goes in
				// its fiber's row under the column of its direction and wavelength.
				for (int n = 0; n < Doc.OPMReports[Key].Items.Count; n++)
				{
					OPMItem item = Doc.OPMReports[Key].Items[n];
                    if (fiberDictionary.ContainsKey(item.FiberNumber))
					{
						string sFiber = item.FiberNumber.ToString();
						if (item.MeasurementType == MeasurementType.OPM)
						{
							string cellKey = string.Empty;
							string cellText = string.Empty;
                            RectangleF rect = BaseRects["Row_" + fiberDictionary[item.FiberNumber].ToString()].Rect;

							cellKey = sFiber + "_Fiber";
							if (!BaseRects.ContainsKey(cellKey))
							{
								cellText = sFiber;
                                BaseRects.Add(cellKey, new CellItem(fiberDictionary[item.FiberNumber], cellText, new RectangleF(BaseRects["Fiber"].Rect.Left, rect.Top, BaseRects["Fiber"].Rect.Width, rect.Height)));
							}
							string cellKeyAZ = string.Empty;
							
							if (item.IsAZ)
							{
								int n2;
								// The search always stops, because the first pass put every OPM
								// wavelength into its direction's list.
								for (n2 = 0; AZWavelengths[n2] != item.WaveLength; n2++);
								cellKeyAZ = "AZCol_" + AZWavelengths[n2];
							}
							else
							{
								int n3;
								for (n3 = 0; ZAWavelengths[n3] != item.WaveLength; n3++);
								cellKeyAZ = "ZACol_" + ZAWavelengths[n3];
							}



                            // The key joins fiber, wavelength and direction, so a repeated reading
                            // for the same cell is dropped and the first one is kept.
                            cellKey = item.FiberNumber.ToString() + "_" + item.WaveLength + (item.IsAZ ? "_AZ" : "_ZA");
                            // Gets the direction's dB flag, so values match the unit shown in the
                            // column caption.
                            cellText = General.FormatPowerMeasurement(item.Value, item.Reference, (item.IsAZ ? existsAZ : existsZA), this.Format);

							if (!BaseRects.ContainsKey(cellKey))
								BaseRects.Add(cellKey,new CellItem(fiberDictionary[item.FiberNumber],cellText,new RectangleF(BaseRects[cellKeyAZ].Rect.Left,rect.Top,BaseRects[cellKeyAZ].Rect.Width,rect.Height)));

						}
					}
				}

				return;
			}
			base.SizeElement (xgr);
        }

		#endregion //	BaseTable
    }
}
