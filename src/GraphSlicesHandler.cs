/*
 * Manages movable vertical price lines, called slices, drawn on a chart control together with a
 * table annotation that lists each slice's price, pinned label, plot and position figures. Slice n
 * is kept in four places that must stay aligned by index: m_lstPriceHandlers[n], table row n+1
 * (row 0 holds the headers), graph annotation slots from 100+4n, and sliceLines[n]. Attach must be
 * called first; PriceTick then stores the market price and RefreshData computes each slice price
 * and raises OnPriceChanged, while UpdateSlice writes caller-supplied figures into the line and
 * row. Mouse and table hot-spot handlers turn clicks and drags into slice edits, menus and shift
 * events, and ToStream/FromStream round-trip the setup as XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.Structs;
using Gigasoft.ProEssentials.Styles;
using Gigasoft.ProEssentials;
using PTAControls;
using real=System.Double;
using PTAnalyzer.Utils;
using PTAnalyzer.Properties;
using AnalyzerInterface;
using DevExpress.XtraEditors.Controls;
using Padding = System.Windows.Forms.Padding;

namespace PTAnalyzer
{
    /// <summary>
    /// NumSlices and all annotation-table code read Pesgo1, so calls such as AddSlice, RemoveAll or
    /// setting NoOfPlots to a new value throw NullReferenceException until Attach has run.
    /// </summary>
    public class GraphSlicesHandler
    {
        #region priceHandlers
        /// <summary>
        /// Computes a slice's price from the current market price according to Mode and Offset, and
        /// builds the label shown in the table's Pinned column. Constructors that take a plot id
        /// turn a zero or negative id into 1; the PlotID setter itself accepts any value.
        /// </summary>
        public class PriceHandler
        {
            /// <summary>
            /// StandardDeviation has no case in GetPrice; requestData resolves it from SDPoints
            /// instead, and Name labels it with the offset and a sigma sign.
            /// </summary>
            public enum PriceMode { FixedPrice, BasePrice, OffsetPrecent, OffsetAbsolute, StandardDeviation };
            /// <summary>
            /// Only used as the leading text of Name; it starts as the Resources.Last string and
            /// FromStream overwrites it with the saved field.
            /// </summary>
            private string field=Resources.Last;
            private PriceMode mode;
            private real offset;
            /// <summary>
            /// Leaves offset at 0 and PlotID at 1, so BasePrice and OffsetPrecent handlers built
            /// here return the input price unchanged until Offset is set.
            /// </summary>
            public PriceHandler(PriceMode m) { mode = m; PlotID = 1;}
            public PriceHandler(PriceMode m, real offset,int plotid) { mode = m; this.offset = offset; PlotID = plotid<=0?1:plotid; }

            public PriceHandler(PriceMode m, int plotid) { mode = m; PlotID = plotid <= 0 ? 1 : plotid; }
            public virtual PriceMode Mode { get { return mode; } set { mode = value; } }
            public virtual real Offset { get { return offset; } set { offset = value; } }
            public virtual string Field { get { return field; } set { field = value; } }
            /// <summary>
            /// Example: with price 200, OffsetPrecent and offset 5 gives 200 + 200*5/100 = 210;
            /// OffsetAbsolute with offset -1.5 gives 198.5; FixedPrice and BasePrice return 200. A
            /// price of 0 yields 0 for the percent mode and the bare offset for the absolute mode.
            /// </summary>
            public virtual real GetPrice(real price)
            {
                switch (Mode)
                {
                    // FixedPrice passes the input through; requestData does not call GetPrice for
                    // fixed slices but reads the line's current X instead, so the market price
                    // does not move them.
                    case PriceMode.FixedPrice:
                        // for pinned slices
                        return price;
                    case PriceMode.BasePrice:
                        return price;                        
                    case PriceMode.OffsetPrecent:
                        return price + price * offset / 100;
                    case PriceMode.OffsetAbsolute:
                        return price + offset;
                    // StandardDeviation lands here and throws NotImplementedException, so callers
                    // must handle that mode before calling GetPrice, as requestData does.
                    default:
                        throw new NotImplementedException(Resources.Nosuchpricemode);
                }                
            }
            public int PlotID{get;set;}
            /// <summary>
            /// Examples, with Field "F": BasePrice gives "F"; OffsetPrecent 5 gives "F+5%" and -3
            /// gives "F-3%"; OffsetAbsolute 1.5 gives "F +1.50"; StandardDeviation 2 gives "+2σ";
            /// FixedPrice gives an empty label, which updatePinnedAnnotationColumn writes into the
            /// Pinned cell.
            /// </summary>
            public virtual string Name
            {
                get
                {
                    switch (Mode)
                    {
                        case PriceMode.FixedPrice:
                            return "";
                        case PriceMode.BasePrice:
                            return Field;
                        case PriceMode.OffsetPrecent:
                            // The "+0.;-0." format rounds to a whole number and always prints a
                            // sign, so an offset of 2.6 shows as "+3" and 0 as "+0".
                            return string.Format("{0}{1}%", Field, offset.ToString("+0.;-0.") );
                        case PriceMode.OffsetAbsolute:
                            return string.Format("{0} {1}", Field, offset.ToString("+0.00;-0.00"));
                        case PriceMode.StandardDeviation:
                            return string.Format("{0}σ", offset.ToString("+0.;-0."));
                        default:
                            throw new NotImplementedException(Resources.PriceModeException);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Serializable snapshot of one slice used by ToStream and FromStream. XmlSerializer needs
        /// the public parameterless constructor and the public read/write properties; Price holds
        /// the line's plotted X, not the entered price, and ColorArgb the line color as a 32-bit
        /// ARGB value.
        /// </summary>
        public class SliceInfo
        {
            private double price;
            private int colorArgb;
            private PriceHandler.PriceMode mode;
            private string field;
            private double offset;
            public const string SliceInfoVersion = "1";
            /// <summary>
            /// PlotID starts at 1 so a loaded element without PlotID keeps 1, unless Version is
            /// also missing, in which case FromStream sets it to 2.
            /// </summary>
            public SliceInfo() { PlotID = 1; }
            public double Price { get { return price; } set { price = value; } }
            public int ColorArgb { get { return colorArgb; } set { colorArgb = value; } }
            public PriceHandler.PriceMode Mode { get { return mode; } set { mode = value; } }
            public string Field { get { return field; } set { field = value; } }
            public double Offset { get { return offset; } set { offset = value; } }
            public string Version { get; set; }
            public int PlotID { get; set; }
        }
        public delegate void OnSliceXMovedEventHandler(object sender, OnSliceXMovedEventArgs e);
      
        public delegate void OnPriceChangedEventHandler(object sender, OnPriceChangedEventArgs e);

        public delegate void OnNewSliceEventHandler(object sender);

        public delegate void OnShiftEventHandler(object sender, double shift);

        public delegate void OnSliceRemovedEventHandler(object sender);

        /// <summary>
        /// One handler per slice, in slice order; DeleteAnnotation removes entries with RemoveAt so
        /// later slices move down by one, matching the shifted table rows and graph lines.
        /// </summary>
        List<PriceHandler> m_lstPriceHandlers = new List<PriceHandler>();
        public event OnSliceXMovedEventHandler OnSliceXMoved;
        public event OnPriceChangedEventHandler OnPriceChanged;
        public event OnNewSliceEventHandler OnNewSlice;
        public event OnSliceRemovedEventHandler OnSliceRemoved;        
        public event OnShiftEventHandler OnGraphShift;
        public event OnShiftEventHandler OnXAxisShift;
        public event EventHandler OnSlicesReset;
        /// <summary>
        /// Queried with a plot id to fill a slice's days to expiry. Without a subscriber
        /// CreateAnnotationVerticalLine stores 0 and UpdateSliceDTE leaves the stored value and
        /// plot id unchanged.
        /// </summary>
        public event OnDTENeededHandler OnDTENeeded;

        /// <summary>
        /// Null until Attach; every table and graph annotation access goes through it.
        /// </summary>
        private Pesgo Pesgo1;

        private BitArray colorbit=new BitArray(colors.Length);
        /// <summary>
        /// GetUnusedColor skips colors found among the values; DeleteAnnotation and
        /// DisplayColorDialog remove the entry whose key is the slice's old color.
        /// </summary>
        private Dictionary<Color, Color> usedColors = new Dictionary<Color, Color>();

        private Color _foreColor = Color.White;
        public bool IsSDEnabled { get; set; }        
        /// <summary>
        /// Indexed by PlotID - 1 in UpdateAnnotationRow, so with the four entries set up by the
        /// constructor only plot ids 1 to 4 can be shown; a larger id throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Color[] PlotsColor { get; set; }
        /// <summary>
        /// The setter stores the color first and only pushes it to the table and probability labels
        /// once a chart with a table is attached; before Attach the stored value is picked up by
        /// CreateAnnotationTable and createPriceUD.
        /// </summary>
        public Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                _foreColor = value;
                if(Pesgo1 != null && Pesgo1.PeAnnotation.Table != null)
                    SetForeColor(value);
            }
        }
        private Color _backColor = Color.Black;
        /// <summary>
        /// Same pattern as ForeColor, but after Attach only the table background is updated; the
        /// in-place price editor keeps the color it was created with.
        /// </summary>
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                _backColor = value;
                if(Pesgo1 != null && Pesgo1.PeAnnotation.Table != null)
                    SetBackColor(value);
            }
        }

        /// <summary>
        /// Slice index n maps straight to the list, so an index outside 0..NumSlices-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public PriceHandler GetPriceHandler(int index)
        {
            return m_lstPriceHandlers[index];
        }

        /// <summary>
        /// Six prices for the StandardDeviation slices, read by requestData: entries 0-2 serve
        /// offsets -1, -2, -3 and entries 3-5 serve offsets +1, +2, +3.
        /// </summary>
        public double[] SDPoints { get; set; }

        /// <summary>
        /// Picks the palette color by position; callers here pass NumSlices. With the eleven-entry
        /// palette, i = 3 gives Green and i = 11 or more falls back to ForeColor.
        /// </summary>
        Color NewColor(int i)
        {
            if (i >= colors.Length)
                return ForeColor;
            return colors[i];
        }
        /// <summary>
        /// Returns the first palette entry, in palette order, that is not among the usedColors
        /// values, or ForeColor when every entry is taken.
        /// </summary>
        Color GetUnusedColor()
        {
            var freeColors = colors.Except(usedColors.Values).ToArray();
            if(freeColors.Length > 0)
                return freeColors[0];
            return ForeColor;
        }

        /// <summary>
        /// Real button laid over the header's Add cell while the mouse hovers it; clicking it
        /// raises OnNewSlice and hides it again. SetAddHotSpotState hides it once MaxSlices is
        /// reached.
        /// </summary>
        readonly System.Windows.Forms.Button _btnadd = new System.Windows.Forms.Button();
        
        // info of the annotation line currently being moved
        int m_AnnotationMoving = -1;

        // the index of the annotation item relative to 
        // the graph axis item
        const int GraphAnnotationBaseIndex = 100;
        
        // indexes of annotation items in the table
        enum AnnotationIndex
        {
            /// <summary>
            /// Members are table column numbers, Add = 0 through Remove = 13, matching the 14
            /// columns created in CreateAnnotationTable; reordering them moves data between
            /// columns.
            /// </summary>
            Add = 0,
            Price,
            Pinned,
            PinnedDrop,
            Plot,
            PlotDrop,
            ValuePL,
            Value,
            Delta,
            Theta,
            Gamma,
            Vega,
            Rho,
            Remove
        };

        /// <summary>
        /// Code handed to FormattersFactory.GetPriceFormatterCR for every price text in the table,
        /// on the lines and in the in-place editor; BaseCode reads and replaces it, taking effect
        /// on the next formatted price.
        /// </summary>
        short _priceBaseCode = 109;
        /// <summary>
        /// True only while FromStream re-adds saved slices, so UpdateAnnotationRow fills rows whose
        /// plot id exceeds NoOfPlots instead of blanking them.
        /// </summary>
        bool _bFromStream;

        // if this object is updating more many parameters in a row
        // this flag will prevent the object fro refreshing it first
        // without the 'disable' of the refersh, the graph refreshes too fast    
        // and the underlying refresh code gets boggeddown and generates errors   
        bool m_bDisableRefresh = false;

        /// <summary>
        /// Per-slice price, plot id, volatility and days to expiry, indexed by slice; the same
        /// instance is handed to the probability label handler in Attach.
        /// </summary>
        SliceLines sliceLines;
        GraphSliceProbabilityLabelHandler graphSliceProbabilityLabelHandler;
        /// <summary>
        /// Only read when a line is created or moved, so switching it leaves existing line text as
        /// it is until the next move.
        /// </summary>
        public bool ShowLabels
        {
            get
            {
                return m_bShowText;
            }
            set
            {
                m_bShowText = value;
            }
        }

        public short BaseCode
        {
            get { return _priceBaseCode; }
            set { _priceBaseCode = value; }
        }
        /// <summary>
        /// Upper bound checked by AddSlice and by SetAddHotSpotState; changing MaxSlices does not
        /// update the Add header until SetAddHotSpotState runs again.
        /// </summary>
        int m_MaxSlices = 7;

        /// <summary>
        /// Next step passed to IncrementHelper.IncrementToOffset in AddSlice; post-incremented
        /// there, reset to 1 by ResetIncrement, and raised by FromStream and RefreshData to one
        /// more than the increment of an existing offset.
        /// </summary>
        int _iIncrement;   // to increment the first offset column positively, helps in identifying the offset ids  
       

        // precision string to be used with the profit/loss column
        const string PLformat = "#,0.00";     

        // Price user enters or adjusts with a mousewheel in place
        // on the graph
        OrderEntryControls.PriceSpinEdit m_priceUD;
        /// <summary>
        /// Slice being edited in the in-place price editor, or -1 when the editor is hidden;
        /// priceUD_ValueChanged ignores changes while it is -1.
        /// </summary>
        int m_priceUDIndex= -1;

        /// <summary>
        /// Builds the pinned, plot and reset menus; it receives this handler in the constructor.
        /// </summary>
        GraphSlicesMenuHandler m_mnuHandler;

        /// <summary>
        /// Plot id for a first slice when at least two plots exist; GetPlotID uses 1 otherwise.
        /// </summary>
        const int DefaultPlotNumber = 2;
        public int noOfPlots = 0;
        /// <summary>
        /// Setting a different value recomputes all probabilities with zero volatility and last
        /// price, which reads the chart and so requires Attach; setting the same value does
        /// nothing.
        /// </summary>
        public int NoOfPlots { get { return noOfPlots; } set {
            if (noOfPlots != value)
            {
                noOfPlots = value;
                UpdateProbabilities(0, 0);
            }
        } }
        ToolTip tooltip;


        /// <summary>
        /// Only creates helpers; the chart-dependent setup waits for Attach. PlotsColor gets four
        /// empty colors and SDPoints six zero entries, the sizes the rest of the class indexes
        /// into.
        /// </summary>
        public GraphSlicesHandler()
        {
            m_mnuHandler = new GraphSlicesMenuHandler(this);
            m_mnuHandler.PinnedSliceMenuOpening += PinnedSliceMenuOpening;
            PlotsColor = new Color[4];
            SDPoints = new double[6];
            sliceLines = new SliceLines();
            _iIncrement = 1;
            tooltip = new ToolTip();
        }

        /// <summary>
        /// Enables every item of a pinned-slice menu only when that slice has a positive
        /// days-to-expiry value, as stored by UpdateSliceDTE or CreateAnnotationVerticalLine.
        /// </summary>
        private void PinnedSliceMenuOpening(object sender, GraphSliceMenuOpeningEventArgs e)
        {
            Array.ForEach(e.MenuItems, x => x.Enabled = sliceLines[e.SliceIndex].DaysToExpiry > 0);
        }

        private void PinnedMenuOpening(object sender, GraphSliceMenuOpeningEventArgs e)
        {
            
        }

        private void OnExpiryChanged()
        {
            
        }

        /// <summary>
        /// Must run before any slice work: it builds the header-only table first, then the
        /// probability label handler over the shared sliceLines, then hooks mouse and size events,
        /// the in-place editor and the Add button. Calling it again on the same chart subscribes
        /// the handlers a second time.
        /// </summary>
        public void Attach(Pesgo pego)
        {
            Pesgo1 = pego;
            CreateAnnotationTable();
            graphSliceProbabilityLabelHandler = new GraphSliceProbabilityLabelHandler(pego, sliceLines);

            // annotation lines are shown by default
            Pesgo1.PeAnnotation.Show = true;


            // bring to front to show them above the data lines
            Pesgo1.PeAnnotation.InFront = true;

            // need to set individually to apply the forecolor
            Pesgo1.PeAnnotation.Graph.TextSize = AnnotationTextSize;
         
            // esable annotation hotspot for moving the lines
            Pesgo1.PeUserInterface.HotSpot.GraphAnnotation = AnnotationHotSpot.AnnotationY;            

            // to handle the mouse clicks on the annnotation lines
            Pesgo1.MouseDown += new MouseEventHandler(this.Pesgo1_MouseDown);

            // to handle the moving of the lines with the mouse
            Pesgo1.MouseMove += new MouseEventHandler(this.Pego1_MouseMove);

            // to handle the end of dragging of lines            
            Pesgo1.MouseUp += new MouseEventHandler(this.Pego1_MouseUp);

            // The editor's position and size come from a table cell rectangle, so any resize hides
            // it and clears the edited index.
            Pesgo1.SizeChanged += Pego1_SizeChanged;
            createPriceUD();

            // The button is parented to the chart so its Left and Top, set in Pego1_MouseMove, are
            // chart client coordinates.
            _btnadd.Parent = Pesgo1;
            _btnadd.Text = Resources.Add;
            _btnadd.ForeColor=Color.Black;
            _btnadd.BackColor = Color.Gainsboro;
            _btnadd.Click += AddbtnClick;
            _btnadd.Hide();
        }

        private void AddbtnClick(object sender, EventArgs e)
        {
            if (OnNewSlice != null)
                OnNewSlice(this);
            _btnadd.Hide();
        }

        /// <summary>
        /// Colors are copied once here; later ForeColor or BackColor changes do not reach the
        /// editor.
        /// </summary>
        private void createPriceUD()
        {
            m_priceUD = new OrderEntryControls.PriceSpinEdit();
            m_priceUD.Parent = Pesgo1;
            m_priceUD.BackColor = BackColor;
            m_priceUD.ForeColor = ForeColor;
            m_priceUD.Leave += priceUD_Leave;
            m_priceUD.ValueChanged += priceUD_ValueChanged;
            m_priceUD.Hide();
        }

        private void Pego1_SizeChanged(object sender, EventArgs e)
        {
            m_priceUD.Hide();
            m_priceUDIndex = -1;
        }

        /// <summary>
        /// pinned slices can only be added or removed in this case
        /// </summary>
        public void AddPinnedSlice()
        {
            // The new pinned slice takes the plot of slice 0 when one exists, and its color is the
            // palette entry at the current slice count.
            var sd = new SliceData();
            sd.PlotID = GetPlotID(0);
            var color = NewColor(NumSlices);
            
            int ind=AddSlice(sd,color);
            if (ind >= 0)
            {
                var ph = GetPriceHandler(ind);
                // On success the new slice's handler is BasePrice or OffsetPrecent, so GetPrice on
                // the last market price announces where the line should sit; for a first slice
                // that is the market price itself.
                if (OnPriceChanged != null)
                    OnPriceChanged(this, new OnPriceChangedEventArgs(ind, ph.GetPrice(m_price), ph.PlotID));     
            }
        }

        /// <summary>
        /// Returns the plot id of slice idx when any slice exists; otherwise 2, or 1 when fewer
        /// than two plots are configured. Example: no slices and NoOfPlots 1 gives 1, NoOfPlots 3
        /// gives 2, and with slices the chosen slice's id is reused.
        /// </summary>
        private int GetPlotID(int idx = 0)
        {
            var plotID = DefaultPlotNumber;
            if (NumSlices > 0)
                plotID = getSliceInfo(idx).PlotID;
            else 
            	if (NoOfPlots < DefaultPlotNumber)
                plotID = 1;
            return plotID;
        }

        /// <summary>
        /// This won't set the color properly
        /// </summary>
        /// <param name="sd"></param>        
        public int AddSlice(SliceData sd)
        {
            // A null argument becomes an empty SliceData on the plot of slice 0, or on the default
            // plot when none exists.
            if(sd == null)
            {
                sd = new SliceData();
                sd.PlotID = GetPlotID(0);
            }            
            return AddSlice(sd, NewColor(NumSlices));
        }

        /// <summary>
        /// inc_<n>% price. where n is increasing with base from 0
        /// </summary>
        /// <param name="sd"></param>
        /// <param name="color"></param>
        public int AddSlice(SliceData sd, Color color)
        {
            // Returns the new slice index, or -1 when MaxSlices slices already exist. The first
            // slice, or any slice whose increment maps to offset 0, becomes a BasePrice slice and
            // restarts the increment at 1; any other slice is OffsetPrecent with the offset
            // IncrementHelper returns, truncated to a whole number.
            int iIndex = NumSlices;
            if (iIndex >= MaxSlices)
                return -1;
            // _iIncrement advances before the check, so a slice that ends up as BasePrice still
            // consumes a step, though ResetIncrement then sets it back to 1.
            int offset = (int)IncrementHelper.IncrementToOffset(_iIncrement++);
            if (NumSlices == 0 || offset == 0)
            {
                ResetIncrement();
                // base price
                return addSlice(iIndex, sd, color, new PriceHandler(PriceHandler.PriceMode.BasePrice, sd.PlotID));
            }
            
            var ph = new PriceHandler(PriceHandler.PriceMode.OffsetPrecent, offset, sd.PlotID);
            return addSlice(iIndex, sd, color, ph);
        }

        /// <summary>
        /// Order matters: the graph line and sliceLines entry are created at index ind before the
        /// row is added, and the handler must be in m_lstPriceHandlers before UpdateAnnotationRow
        /// reads its Name. ind equals NumSlices at call time, so line and row indexes agree; the
        /// returned value is the row's slice index.
        /// </summary>
        private int addSlice( int ind, SliceData sd, Color color, PriceHandler ph)
        {            
            CreateAnnotationVerticalLine(ind, sd.uprice, color, sd.PlotID);
            int newrow=AddAnnotationRow(color);
            m_lstPriceHandlers.Add(ph);
            UpdateAnnotationRow(newrow, sd);
            SetAddHotSpotState();
            UpdateSliceDTE(ind, sd.PlotID);
            return newrow;
        }

        /// <summary>
        /// Only when a DTE provider is subscribed, stores the slice's plot id and asks for its days
        /// to expiry; otherwise both stored values stay as they were.
        /// </summary>
        private void UpdateSliceDTE(int index,int plotId)
        {
            var sl = sliceLines[index];
            if (OnDTENeeded != null)
            {
                sl.PlotId = plotId;
                double dte;
                OnDTENeeded(sl.PlotId, out dte);
                sl.DaysToExpiry = dte;
            }
        }

        /// <summary>
        /// Snapshot of slice sliceIndex built from its handler and its graph line: Price is the
        /// line's current X, so it reflects drags and computed offsets, and the color is the line's
        /// color.
        /// </summary>
        private SliceInfo getSliceInfo(int sliceIndex)
        {
            // report the adjusted price after adding the offset and not what user entered
            SliceInfo result = new SliceInfo();
            var ph = m_lstPriceHandlers[sliceIndex];
            int[] subindexes = getSubIndexes(sliceIndex);
            result.Price = Pesgo1.PeAnnotation.Graph.X[subindexes[0]];
            result.ColorArgb = getSliceColor(sliceIndex).ToArgb();
            result.Field = ph.Field;
            result.Mode = ph.Mode;
            result.PlotID = ph.PlotID;
            result.Offset = ph.Offset;
            result.Version = SliceInfo.SliceInfoVersion;
            return result;
        }

        /// <summary>
        /// Writes one SliceInfo per slice, in slice order, as an XML list; returns false after
        /// logging when anything throws, true otherwise.
        /// </summary>
        public bool ToStream(System.IO.Stream stream)
        {
            try
            {
                List<SliceInfo> infoList = new List<SliceInfo>();
                for (int i = 0; i < NumSlices; i++)
                {
                    infoList.Add( getSliceInfo(i) );
                }                
                
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<SliceInfo>));
                System.IO.TextWriter writer = new System.IO.StreamWriter(stream);
                serializer.Serialize(writer, infoList);                
                // Closing the StreamWriter also closes the passed stream, so callers cannot write
                // to it afterwards.
                writer.Close();                
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replaces all current slices with those read from stream. On an exception part-way, the
        /// slices added so far stay, the flag is cleared, the error is logged and OnSlicesReset is
        /// not raised.
        /// </summary>
        public void FromStream(System.IO.Stream stream)
        {
            try
            {
                // Clearing first makes each loop index i equal NumSlices when addSlice runs,
                // keeping line and row indexes aligned.
                RemoveAll();
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<SliceInfo>));
                System.IO.TextReader reader = new System.IO.StreamReader(stream);                
                List<SliceInfo> infoList = (List<SliceInfo>)serializer.Deserialize(reader);
                reader.Close();                
                _bFromStream = true;
                for (int i = 0; i < infoList.Count; i++)
                {
                    SliceInfo info = infoList[i];
                    // An element without Version loads onto plot 2 whatever PlotID it holds.
                    if (String.IsNullOrEmpty(info.Version))
                        info.PlotID = 2;
                    PriceHandler prh = new PriceHandler(info.Mode);
                    prh.Field = info.Field;
                    prh.Offset = info.Offset;
                    prh.PlotID = info.PlotID;
                    SliceData sd = new SliceData();
                    sd.uprice = info.Price;
                    sd.PlotID = info.PlotID;
                    // Mode, field and offset are restored as they were saved, and the line starts
                    // at the saved X whatever its mode.
                    addSlice(i,sd, Color.FromArgb(info.ColorArgb) , prh);
                    // Example: if a saved offset maps to increment 3 while _iIncrement is 2,
                    // _iIncrement becomes 4, so the next AddSlice asks for a later increment than
                    // any loaded slice.
                    int incr = IncrementHelper.OffsetToIncrement((int)info.Offset);
                    if (incr >= _iIncrement)
                        _iIncrement = incr + 1;
                }
                _bFromStream = false;
                SlicesReset();
            }
            catch (Exception ex)
            {
                _bFromStream = false;
                LogHelper.For(this).Error("Exception", ex);                
            }
        }

        /// <summary>
        /// Removes table row n+1, its graph line and handler, refreshes the Add header, drops the
        /// slice's probability label and raises OnSliceRemoved; it does not refresh the chart
        /// itself.
        /// </summary>
        public void RemoveSlice(int n)
        {
            DeleteAnnotation(n);
            SetAddHotSpotState();
            graphSliceProbabilityLabelHandler.RemoveProbability(n);
            if (OnSliceRemoved != null)
                OnSliceRemoved(this);            
        }

        /// <summary>
        /// Removing from the end each time means DeleteAnnotation never has rows to shift; refresh
        /// is held off until one final Refresh. OnSliceRemoved fires once per slice.
        /// </summary>
        public void RemoveAll()
        {
            m_bDisableRefresh = true;
            while (NumSlices > 0)
            {
                RemoveSlice(NumSlices - 1);
            }
            m_bDisableRefresh = false;
            Pesgo1.Refresh();
        }

        /// <summary>
        /// Moves slice n's line to sd.uprice, rewrites its table row and DTE, recomputes its
        /// probability from sd.SliceVol and sd.last, and refreshes the hover tooltip. The chart
        /// refresh is skipped while a batch such as ClearData or RefreshData has m_bDisableRefresh
        /// set.
        /// </summary>
        public void UpdateSlice(int n, SliceData sd)
        {
            moveAnnotationLine(n, sd.uprice);
            UpdateAnnotationRow(n, sd);
            SetAddHotSpotState();
            UpdateSliceDTE(n, sd.PlotID);
            UpdateProbability(n,sd);
            ShowStdDevTooltip();
            if (!m_bDisableRefresh)
                Pesgo1.Refresh();          
        }

        /// <summary>
        /// Rebuilds probabilities for every slice from one volatility and last price, keeping each
        /// slice's current line price and plot; NoOfPlots calls it with zeros.
        /// ReinitializeResetImage follows the loop.
        /// </summary>
        public void UpdateProbabilities(double histVol,double last)
        {
            for(int n=0;n<NumSlices;n++)
            {
                SliceData sd = new SliceData();
                sd.PlotID = GetPlotID(n);
                sd.last = last;
                sd.SliceVol = histVol;
                sd.uprice = sliceLines[n].Price;
                UpdateProbability(n, sd);
            }
            Pesgo1.PeFunction.ReinitializeResetImage();
        }

        /// <summary>
        /// Writes the slice's price, volatility and plot into its sliceLines entry, which the label
        /// handler shares, then asks the handler to recompute; the last argument tells whether the
        /// slice's plot id is within NoOfPlots.
        /// </summary>
        private void UpdateProbability(int n, SliceData sd)
        {
            var sl = sliceLines[n];
            sl.Price = sd.uprice;
            sl.HistVol = sd.SliceVol;
            sl.PlotId = sd.PlotID;
            // The horizon is ProbabilityDate minus now in OLE days, so noon tomorrow seen at noon
            // today gives 1.0, and a past date gives a negative value.
            graphSliceProbabilityLabelHandler.UpdateProbabilities(sd.SliceVol, sd.last, ProbabilityDate.ToOADate() - DateTime.Now.ToOADate(), this.NoOfPlots >= sd.PlotID);
        }
        /// <summary>
        /// Zeroes the stored market price and passes a default SliceData to every slice inside one
        /// refresh batch; if that default has a plot id of 0 or less, UpdateAnnotationRow leaves
        /// the rows alone while the lines still move to its uprice.
        /// </summary>
        public void ClearData()
        {
            m_bDisableRefresh = true;
            m_price = 0;
            SliceData sd = new SliceData();
            for (int n = 0; n < NumSlices; n++)
            {                
                UpdateSlice(n, sd);
            }
            m_bDisableRefresh = false;
            Pesgo1.Refresh();
        }

        /// <summary>
        /// Puts "-" in the seven figure columns of every slice row; Price, Pinned, Plot and the
        /// line itself are left unchanged.
        /// </summary>
        public void ClearSliceTable()
        {
            for (int n = 1; n <= NumSlices; n++) //first row is reserved for headers
            {
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.ValuePL] = "-";
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.Value] = "-";
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.Delta] = "-";
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.Gamma] = "-";
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.Rho] = "-";
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.Theta] = "-";
                Pesgo1.PeAnnotation.Table.Text[n, (int)AnnotationIndex.Vega] = "-";
            }
        }

        /// <summary>
        /// Makes the next AddSlice start again from increment 1; AddSlice calls it for every
        /// BasePrice slice.
        /// </summary>
        public void ResetIncrement()
        {
            _iIncrement = 1;
        }

        /// <summary>
        /// Last market price from PriceTick; 0 after ClearData. It is the base for non-fixed slice
        /// prices and the comparison price in the std-dev tooltip.
        /// </summary>
        private double m_price;
        public int MaxSlices { get { return m_MaxSlices; } set { m_MaxSlices = value; } }
        /// <summary>
        /// Derived from the table: one header row plus one row per slice, so Rows 4 means 3 slices
        /// at rows 1 to 3.
        /// </summary>
        public int NumSlices
        {
            get
            {
                return Pesgo1.PeAnnotation.Table.Rows - 1;
            }
        }

        /// <summary>
        /// Recomputes and announces every slice's price inside one refresh batch. With bIncrement,
        /// an OffsetPrecent slice whose offset maps to an increment at or above _iIncrement raises
        /// it to that increment plus one; for example increment 3 against 2 gives 4.
        /// </summary>
        public void RefreshData(bool bIncrement = true)
        {
            m_bDisableRefresh = true;
            for (int n = 0; n < NumSlices; n++)
            {
                requestData(n);
                if (bIncrement)
                {
                    int incr = IncrementHelper.OffsetToIncrement((int)m_lstPriceHandlers[n].Offset);
                    if (incr >= _iIncrement && m_lstPriceHandlers[n].Mode == PriceHandler.PriceMode.OffsetPrecent)
                        _iIncrement = incr + 1;
                }
            }
            m_bDisableRefresh = false;
            Pesgo1.Refresh();
            Pesgo1.PeFunction.ReinitializeResetImage();
        }

        /// <summary>
        /// Single-slice variant used after a plot change; it never touches _iIncrement.
        /// </summary>
        public void RefreshData(int sliceIndex)
        {
            m_bDisableRefresh = true;
            requestData(sliceIndex);
            m_bDisableRefresh = false;
            Pesgo1.Refresh();
        }

        /// <summary>
        /// Target date for probabilities; UpdateProbability measures the horizon from the current
        /// time to it.
        /// </summary>
        public DateTime ProbabilityDate { get; set; }

        /// <summary>
        /// Resets all six std-dev prices to 0, so StandardDeviation slices announce 0 until new
        /// points are supplied.
        /// </summary>
        public void ResetSDValues()
        {
            SDPoints[0] = 0;
            SDPoints[1] = 0;
            SDPoints[2] = 0;
            SDPoints[3] = 0;
            SDPoints[4] = 0;
            SDPoints[5] = 0;
        }

        /// <summary>
        /// Chooses slice sliceIndex's price and raises OnPriceChanged with it: fixed slices report
        /// their line's current X, StandardDeviation slices take a point from SDPoints, and others
        /// apply GetPrice to the last market price.
        /// </summary>
        private void requestData(int sliceIndex)
        {
            PriceHandler ph = m_lstPriceHandlers[sliceIndex];
            double result = 0;
            if (ph.Mode == PriceHandler.PriceMode.FixedPrice)
            {
                // for pinned slices                
                result = getSliceInfo(sliceIndex).Price; 
            }
            else
            {
                if (ph.Mode == PriceHandler.PriceMode.StandardDeviation)
                {
                    // Offset is rounded to an int; -1, -2, -3 map to SDPoints 0-2 and 1, 2, 3 to
                    // SDPoints 3-5. Any other value, 0 included, leaves result at 0.
                    // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2.
                    switch (Convert.ToInt32(ph.Offset))
                    {
                        case -1:
                            result = SDPoints[0];
                            break;
                        case -2:
                            result = SDPoints[1];
                            break;
                        case -3:
                            result = SDPoints[2];
                            break;
                        case 1:
                            result = SDPoints[3];
                            break;
                        case 2:
                            result = SDPoints[4];
                            break;
                        case 3:
                            result = SDPoints[5];
                            break;
                    }
                }
                else
                {
                    result = ph.GetPrice(m_price);
                }
            }
            
            if (OnPriceChanged != null)
                OnPriceChanged(this, new OnPriceChangedEventArgs(sliceIndex, result,ph.PlotID));                    
        }

        /// <summary>
        /// Stores the new market price and recomputes every slice with increment tracking on; this
        /// fires OnPriceChanged once per slice.
        /// </summary>
        public void PriceTick(double price)
        {
            m_price = price;            
           
            RefreshData(true);
        }

        /// <summary>
        /// Writes the handler's Name into the Pinned cell of row sliceIndex+1.
        /// </summary>
        private void updatePinnedAnnotationColumn(int sliceIndex)
        {
            Pesgo1.PeAnnotation.Table.Text[sliceIndex + 1, (int)AnnotationIndex.Pinned] = m_lstPriceHandlers[sliceIndex].Name;                   
        }

        /// <summary>
        /// Fills row sliceIndex+1 from d: price, value, P/L, greeks, plot and pinned label. Skips a
        /// missing row or a plot id of 0 or less. Outside FromStream, a slice whose plot id exceeds
        /// NoOfPlots gets "-" figures and only its plot label and color; its price and pinned label
        /// are left as they were.
        /// </summary>
        private void UpdateAnnotationRow(int sliceIndex, SliceData d)
        {
            int nRow = sliceIndex + 1;// the first row is reserved for Add            
            if (Pesgo1.PeAnnotation.Table.Rows <= nRow || d.PlotID <= 0)   
                return;

            if (!_bFromStream && NoOfPlots < d.PlotID)
            {
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.ValuePL] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Value] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Delta] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Gamma] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Rho] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Theta] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Vega] = "-";
                Pesgo1.PeAnnotation.Table.Text[nRow,(int)AnnotationIndex.Plot] = String.Format("{0} {1}",Resources.Plot, d.PlotID);
                Pesgo1.PeAnnotation.Table.Color[nRow, (int)AnnotationIndex.Plot] = PlotsColor[d.PlotID - 1];
                return;
            }

            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Price] = FormattersFactory.GetPriceFormatterCR(_priceBaseCode).FormatPrice(d.uprice);
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Value] = d.tv.ToString(PLformat);
            // When d.ne is set the P/L gets a trailing " *" and italics, and Pego1_MouseMove shows
            // the MayNotBeReliable tooltip over italic P/L cells.
            if (d.ne)
            {
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.ValuePL] = d.pnl.ToString(PLformat) + " *";
                Pesgo1.PeAnnotation.Table.Italic[nRow, (int)AnnotationIndex.ValuePL] = true;
            }
            else
            {
                Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.ValuePL] = d.pnl.ToString(PLformat);
                Pesgo1.PeAnnotation.Table.Italic[nRow, (int)AnnotationIndex.ValuePL] = false;
            }
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Delta] = d.delta.ToString(FormattersFactory.GreeksFormatProvider.Format);
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Gamma] = d.gamma.ToString(FormattersFactory.GreeksFormatProvider.Format);
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Rho] = d.rho.ToString(FormattersFactory.GreeksFormatProvider.Format);
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Theta] = d.theta.ToString(FormattersFactory.GreeksFormatProvider.Format);
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Vega] = d.vega.ToString(FormattersFactory.GreeksFormatProvider.Format);
            Pesgo1.PeAnnotation.Table.Text[nRow, (int)AnnotationIndex.Plot] = String.Format("{0} {1}", Resources.Plot, d.PlotID);
            Pesgo1.PeAnnotation.Table.Color[nRow, (int)AnnotationIndex.Plot] = PlotsColor[d.PlotID - 1];
            updatePinnedAnnotationColumn(sliceIndex);
        }
        
       
        // approximate number of data characters (for Column Width)
        const int TableTextSize = 100;  
        /// <summary>
        /// PriceColumnWidthInChars sizes the Pinned and Plot columns and DataColWidthInChars the
        /// figure columns; AnnotationTextSize is applied to the graph annotation text in Attach.
        /// </summary>
        const int AnnotationTextSize = 90;
        const int ImageColWidthInChars = 3;
        const int PriceColumnWidthInChars = 7;
        const int DataColWidthInChars = 11;

        // creates a vertical line slice annotation
        bool m_bShowText;
        /// <summary>
        /// Draws slice iIndex as two annotation points at the same X: the Graph point at the bottom
        /// and the GraphTop point at the top of the manual Y range of axis 0, both line hot spots
        /// so they can be dragged. Then registers the line in sliceLines with zero volatility and
        /// the plot's days to expiry.
        /// </summary>
        private void CreateAnnotationVerticalLine( int iIndex, real dXCoord, Color color, int plotId)
        {
            int[] subindexes = getSubIndexes(iIndex);

            // The ends come from the manual Y range, so OnNewData must re-anchor them when that
            // range changes.
            real dbottom = getYBottom(0);
            real dTop = getYTop(0);

            
	        Pesgo1.PeAnnotation.Graph.X[subindexes[(int)AnnotationLineType.Graph]]     = dXCoord;                    
	        Pesgo1.PeAnnotation.Graph.Y[subindexes[(int)AnnotationLineType.Graph]]     = dbottom;                   
	        Pesgo1.PeAnnotation.Graph.Type[subindexes[(int)AnnotationLineType.Graph]]  = 38;             
	        // Alpha is forced to 255 so a translucent palette or saved color still draws opaque.
	        Pesgo1.PeAnnotation.Graph.Color[subindexes[(int)AnnotationLineType.Graph]] = System.Drawing.Color.FromArgb(255, color); 
            if (m_bShowText)
            {
                Pesgo1.PeAnnotation.Graph.Text[subindexes[(int)AnnotationLineType.Graph]] = dXCoord.ToString("0.00");
            }
	        Pesgo1.PeAnnotation.Graph.Axis[subindexes[(int)AnnotationLineType.Graph]]      = 0;                         
	        Pesgo1.PeAnnotation.Graph.HotSpot[subindexes[(int)AnnotationLineType.Graph]]   = Gigasoft.ProEssentials.Enums.AnnotationHotSpot.AnnotationLine; 

	        Pesgo1.PeAnnotation.Graph.X[subindexes[(int)AnnotationLineType.GraphTop]]     = dXCoord;                    
	        Pesgo1.PeAnnotation.Graph.Y[subindexes[(int)AnnotationLineType.GraphTop]]     = dTop;                   
	        Pesgo1.PeAnnotation.Graph.Type[subindexes[(int)AnnotationLineType.GraphTop]]  = 45;             
	        Pesgo1.PeAnnotation.Graph.Color[subindexes[(int)AnnotationLineType.GraphTop]] = System.Drawing.Color.FromArgb(255, color); 
	        Pesgo1.PeAnnotation.Graph.Text[subindexes[(int)AnnotationLineType.GraphTop]]  = "";
	        Pesgo1.PeAnnotation.Graph.Axis[subindexes[(int)AnnotationLineType.GraphTop]]      = 0;                         
	        Pesgo1.PeAnnotation.Graph.HotSpot[subindexes[(int)AnnotationLineType.GraphTop]]   = Gigasoft.ProEssentials.Enums.AnnotationHotSpot.AnnotationLine; 

            double daysToExpiry = 0;
            if (OnDTENeeded != null)
                OnDTENeeded(plotId, out daysToExpiry);
            sliceLines.AddLine(iIndex, plotId, 0.0, daysToExpiry, dXCoord);
        }

        // creates the table with the column headers 
        private void CreateAnnotationTable()
        {
            // simple shortcut
            SGraphTableAnnotationItems g=Pesgo1.PeAnnotation.Table;

            // setup Table header and table position 
            g.Working = 0;
            // Starting with the header row alone makes NumSlices 0.
            g.Rows = 1;
            // Fourteen columns, one per AnnotationIndex member.
            g.Columns = 14;
            g.TextSize = TableTextSize;
            g.HeaderRows = 1;        
            g.Show = true;
            g.Location = SGraphTALocation.TALocationTopLeftMax;
            g.BackColor = BackColor;
            g.ForeColor = ForeColor;
            g.Moveable = TAMoveable.TAMoveableColumns;
            
            // hotspot column, set color to determine when it is disabled
            // the only place you get to set is the table              
            g.Text[0, (int)AnnotationIndex.Add] = Resources.Add;
            // The header Add cell is a hot spot; SetAddHotSpotState turns it off and greys it once
            // MaxSlices is reached.
            g.HotSpot[0, (int)AnnotationIndex.Add] = true;
            g.Underline[0, (int)AnnotationIndex.Add] = true;
            g.Bold[0, (int)AnnotationIndex.Add] = true;
                      
            g.Text[0, (int)AnnotationIndex.Price] = Resources.Price;

            g.Text[0, (int)AnnotationIndex.Pinned] = Resources.Pinned;            
            g.HotSpot[0, (int)AnnotationIndex.Pinned] = true;
            
            
            g.Type[0, (int)AnnotationIndex.PinnedDrop] = LegendAnnotationType.asHotSpotArrow;
            g.HotSpot[0, (int)AnnotationIndex.PinnedDrop] = true;


            g.Text[0, (int)AnnotationIndex.Plot] = Resources.Plot;

            g.Type[0, (int)AnnotationIndex.PlotDrop] = LegendAnnotationType.asHotSpotArrow;
            g.HotSpot[0, (int)AnnotationIndex.PlotDrop] = true;

            
            g.Text[0, (int)AnnotationIndex.ValuePL] = Resources.PosTheoPL;
            g.Text[0, (int)AnnotationIndex.Value] = Resources.Value;

            g.Text[0, (int)AnnotationIndex.Delta] = Resources.PosDelta;
            g.Text[0, (int)AnnotationIndex.Gamma] = Resources.PosGamma;
            g.Text[0, (int)AnnotationIndex.Rho] = Resources.PosRho;
            g.Text[0, (int)AnnotationIndex.Theta] = Resources.PosTheta;
            g.Text[0, (int)AnnotationIndex.Vega] = Resources.PosVega;      
      
            g.Text[0, (int)AnnotationIndex.Remove] = Resources.Remove;            
                        
            // Setup all column widths, colors, and justification     
            for (int c = 0; c < g.Columns; c++)
            {
                // Example widths: the two drop-arrow columns get 1, Add 5, Remove 6, the rest
                // DataColWidthInChars (11); Pinned and Plot are then narrowed to 7 below.
                // InitInPlacePriceUD sizes the editor from these widths.
                if (c == (int)AnnotationIndex.PinnedDrop || c == (int)AnnotationIndex.PlotDrop)
                    g.ColumnWidth[c] = 1;
                else if (c == (int)AnnotationIndex.Add)
                    g.ColumnWidth[c] = 5;
                else if( c== (int)AnnotationIndex.Remove)
                    g.ColumnWidth[c] = 6;
                else
                    g.ColumnWidth[c] = DataColWidthInChars;
                g.Color[0, c]         = ForeColor;
                g.Justification[0, c] = TAJustification.TAJustificationLeft;
            }
            g.Justification[0, (int)AnnotationIndex.Price] = TAJustification.TAJustificationRight;
            // Setup widths for the special columns.
            g.ColumnWidth[(int)AnnotationIndex.Pinned]  = PriceColumnWidthInChars;
            g.Justification[0, (int)AnnotationIndex.Pinned] = TAJustification.TAJustificationCenter;
            g.ColumnWidth[(int)AnnotationIndex.Plot]        = PriceColumnWidthInChars;
            g.Justification[0, (int)AnnotationIndex.Plot] = TAJustification.TAJustificationCenter;

            SetAddHotSpotState();

            // handle the user mouseclick on this table
            Pesgo1.PeTableAnnotation += new Pesgo.TableAnnotationEventHandler(this.Pego1_PeTableAnnotation);
        }
        /// <summary>
        /// Only the table background changes; the probability labels and price editor keep their
        /// colors.
        /// </summary>
        private void SetBackColor(Color clr)
        {
            Pesgo1.PeAnnotation.Table.BackColor=clr;            
        }

        /// <summary>
        /// Recolors the whole header row and, in every row, the price, pinned, plot and figure
        /// cells; slice rows' Add and Remove cells keep their colors. Uses the ForeColor property,
        /// which the setter has already stored, and passes clr to the probability labels.
        /// </summary>
        private void SetForeColor(Color clr)
        {
            SGraphTableAnnotationItems g = Pesgo1.PeAnnotation.Table;
            g.ForeColor = ForeColor;
            graphSliceProbabilityLabelHandler.ForeColor = clr;
            for (int c = 0; c < g.Columns; c++)
            {
                g.Color[0, c]         = ForeColor;                
            }
            for (int i = 0; i < Pesgo1.PeAnnotation.Table.Rows; i++)
            {                
                Pesgo1.PeAnnotation.Table.Color[i, (int)AnnotationIndex.Price] = ForeColor ;

                Pesgo1.PeAnnotation.Table.Color[i, (int)AnnotationIndex.Pinned] = ForeColor;

                Pesgo1.PeAnnotation.Table.Justification[i, (int)AnnotationIndex.PinnedDrop] = TAJustification.TAJustificationRight;
                Pesgo1.PeAnnotation.Table.Color[i, (int)AnnotationIndex.Plot] = ForeColor; 
                            
                Pesgo1.PeAnnotation.Table.Color[i, (int)AnnotationIndex.PlotDrop] = ForeColor;
                // Columns ValuePL through Rho; Columns - 1 stops before Remove.
                for (int c = (int)AnnotationIndex.ValuePL; c < g.Columns -1; c++)
                {
                    Pesgo1.PeAnnotation.Table.Color[i, c] = ForeColor;
                }
            }
        }

        // adds a row to the table below for control a new price annotation line
        // caller should later call UpdateAnnotationRow
        private int AddAnnotationRow(Color clr)
        {
            // after last row to table
            int newIndex = Pesgo1.PeAnnotation.Table.Rows;
            // The new row index is the old row count; Rows is raised first, then that row's cells
            // are styled.
            Pesgo1.PeAnnotation.Table.Rows++;
            
            // setup default cell attributes for the new row
            Pesgo1.PeAnnotation.Table.Type[newIndex, (int)AnnotationIndex.Add]  = LegendAnnotationType.lsLineSample;
            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.Add] = clr;
            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.Add] = true;
            
            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.Price]            = ForeColor;
            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.Price]          = true;
            Pesgo1.PeAnnotation.Table.Justification[newIndex, (int)AnnotationIndex.Price]   = TAJustification.TAJustificationRight;
            Pesgo1.PeAnnotation.Table.Underline[newIndex, (int)AnnotationIndex.Price]        = true;

            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.Pinned]           = ForeColor;            
            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.Pinned]         = true;
            Pesgo1.PeAnnotation.Table.Justification[newIndex, (int)AnnotationIndex.Pinned]   = TAJustification.TAJustificationCenter;            
            Pesgo1.PeAnnotation.Table.Underline[newIndex, (int)AnnotationIndex.Pinned]       = true;
                        
            Pesgo1.PeAnnotation.Table.Justification[newIndex, (int)AnnotationIndex.PinnedDrop] = TAJustification.TAJustificationRight;
            Pesgo1.PeAnnotation.Table.Type[newIndex, (int)AnnotationIndex.PinnedDrop]        = LegendAnnotationType.asHotSpotArrow; 
            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.PinnedDrop]     = true;
            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.PinnedDrop]     = ForeColor;

            // The Plot cell starts in the first plot's color; UpdateAnnotationRow recolors it for
            // the slice's own plot.
            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.Plot]               = this.PlotsColor[0];            
            Pesgo1.PeAnnotation.Table.Type[newIndex, (int)AnnotationIndex.PlotDrop]        = Gigasoft.ProEssentials.Enums.LegendAnnotationType.asHotSpotArrow;

            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.Plot] = true;
            Pesgo1.PeAnnotation.Table.Justification[newIndex, (int)AnnotationIndex.Plot] = TAJustification.TAJustificationCenter;
            Pesgo1.PeAnnotation.Table.Justification[newIndex, (int)AnnotationIndex.PlotDrop] = TAJustification.TAJustificationRight;
            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.PlotDrop] = true;
            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.PlotDrop] = ForeColor;

            // the rest are calculated 
            for (int i = (int)AnnotationIndex.ValuePL; i < Pesgo1.PeAnnotation.Table.Columns - 1; i++)
            {
                Pesgo1.PeAnnotation.Table.Justification[newIndex, i] = TAJustification.TAJustificationLeft;
                Pesgo1.PeAnnotation.Table.Color[newIndex, i] = ForeColor;
            }
            
            // initial before user clicks on remove column All                  
            Pesgo1.PeAnnotation.Table.Type[newIndex, (int)AnnotationIndex.Remove]  = LegendAnnotationType.LargeCross;
            Pesgo1.PeAnnotation.Table.Color[newIndex, (int)AnnotationIndex.Remove] = Color.Red;
            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.Remove] = true;

            Pesgo1.PeAnnotation.Table.HotSpot[newIndex, (int)AnnotationIndex.ValuePL] = true;

            // Row minus one is the slice index, the same value NumSlices had before the row was
            // added.
            return newIndex-1;
        }

        private void DeleteAnnotation(int row)
        {
            // The slice's color is read from its Add cell, which holds the line sample color.
            usedColors.Remove(Pesgo1.PeAnnotation.Table.Color[row + 1, 0]);

            // remap all the cells in the rows beyong the one being deleted
            // and then update the row count
            for (int i = row + 2; i < Pesgo1.PeAnnotation.Table.Rows; i++)
            {
                for (int j = 0; j < Pesgo1.PeAnnotation.Table.Columns; j++)
                {
                    Pesgo1.PeAnnotation.Table.Type[i - 1, j] = Pesgo1.PeAnnotation.Table.Type[i, j];
                    Pesgo1.PeAnnotation.Table.Text[i - 1, j] = Pesgo1.PeAnnotation.Table.Text[i, j];
                    Pesgo1.PeAnnotation.Table.Color[i - 1, j] = Pesgo1.PeAnnotation.Table.Color[i, j];
                }
                copyAnnotationLine(i - 1, i - 2);
            }
            // Rows - 2 is the last slice index before Rows is decremented.
            removeAnnotationLine(Pesgo1.PeAnnotation.Table.Rows - 2);
            Pesgo1.PeAnnotation.Table.Rows--;
            m_lstPriceHandlers.RemoveAt(row);
        }

        // handle all mouse clicks on the table use annotation
        private void Pego1_PeTableAnnotation(object sender, Gigasoft.ProEssentials.EventArg.TableAnnotationEventArgs e)
        {
            // Dispatches a click on a table hot spot by row and column; row 0 is the header and
            // row r > 0 is slice r-1. Any click first closes the in-place price editor, and the
            // chart is refreshed afterwards unless a batch is running.
            HotSpotData hot = Pesgo1.PeFunction.GetHotSpotData();
            if (hot.Type != HotSpotType.hsTableAnnotation)
                return;
            m_priceUD.Hide();
            m_priceUDIndex = -1;
            // clicked a mouse on table with HotSpot enabled

            int row = hot.Data1;
            int col = hot.Data2;
            if (row == 0 && col == (int)AnnotationIndex.Add)
            {
                // add a column
                if (OnNewSlice != null)                
                    OnNewSlice(this);                     
            }
            else if (row > 0 && col == (int)AnnotationIndex.Remove)
            {
                //remove a column
                RemoveSlice(row - 1);
            }
            else if (row == 0 && (col == (int)AnnotationIndex.Pinned || col == (int)AnnotationIndex.PinnedDrop))
            {                
                Point mouseLocation = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
                m_mnuHandler.ShowPinnedMainMenu(Pesgo1, mouseLocation);                
            }
            else if (row > 0 && (col == (int)AnnotationIndex.Pinned || col == (int)AnnotationIndex.PinnedDrop))
            {
                Point mouseLocation = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
                var sliceindex = row - 1;
                var dte = sliceLines[sliceindex].DaysToExpiry;
                m_mnuHandler.ShowPinnedSliceMenu(Pesgo1, mouseLocation,sliceindex);                
            }
            else if (row > 0 && col == (int)AnnotationIndex.Price)
            {
                // sepcal inplace control
                InitInPlacePriceUD(row, col,hot);
                m_priceUD.Show();
                m_priceUD.Focus();
            }
            else if (row == 0 && (col == (int)AnnotationIndex.Plot || col == (int)AnnotationIndex.PlotDrop))
            {         
                m_mnuHandler.SetPlotMenuOptions(NoOfPlots, true);
                Point mouseLocation = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
                m_mnuHandler.ShowMainPlotMenu(Pesgo1, mouseLocation);                
            }
            else if (row > 0 && (col == (int)AnnotationIndex.Plot || col == (int)AnnotationIndex.PlotDrop))
            {
                m_mnuHandler.SetPlotMenuOptions(NoOfPlots, false);
                Point mouseLocation = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
                m_mnuHandler.ShowSlicePlotMenu(Pesgo1, mouseLocation,row-1);
            }
            else if (row > 0 && col == (int)AnnotationIndex.Add)
            {
                // Clicking a slice's line sample in the Add column opens the color picker for that
                // slice.
                DisplayColorDialog(row - 1);
            }
            if (!m_bDisableRefresh)
                Pesgo1.Refresh();            
        }

        /// <summary>
        /// The dialog starts at the slice's current line color. On OK the old color's usedColors
        /// entry is dropped and the new color goes to the line and the row's line sample; Cancel
        /// changes nothing.
        /// </summary>
        private void DisplayColorDialog(int sliceIndex)
        {
            ColorDialog colorDialog = new ColorDialog();
                         
            // Allows the user to create custom colors.
            colorDialog.AnyColor = true;

            // Sets the initial color select to the current text color
            var slicecolor = getSliceColor(sliceIndex);
            colorDialog.Color=slicecolor;
            
            if(colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                usedColors.Remove(slicecolor);
                setSliceColor(sliceIndex, colorDialog.Color);
            }
        }

        /// <summary>
        /// With bAll false, only slice sliceIndex moves to plotIndex, gets that plot's days to
        /// expiry and has its price re-announced; with bAll true every handler moves and all prices
        /// are recomputed with increment tracking. Nothing happens while there are no slices.
        /// </summary>
        public void SetSlicePlot(int sliceIndex,int plotIndex, bool bAll = false)
        {
            if (m_lstPriceHandlers.Count > 0)
            {
                if (!bAll)
                {
                    m_lstPriceHandlers[sliceIndex].PlotID = plotIndex;
                    UpdateSliceDTE(sliceIndex, plotIndex);                    
                    RefreshData(sliceIndex);
                }
                else
                {
                    foreach (var ph in m_lstPriceHandlers)
                    {
                        ph.PlotID = plotIndex;                        
                    }
                    RefreshData(true);
                }
            }
        }

        /// <summary>
        /// Places the spin editor over the clicked price cell: font height is half the cell's pixel
        /// height, width is the measured width of one '0' per column width unit times 1.4, and
        /// height is the cell height. Example: a width of 11 measuring 70 px gives a 98 px editor.
        /// </summary>
        private void InitInPlacePriceUD(int row, int col, HotSpotData hsd)
        {

            // adjust the size

            Font f= new Font(Pesgo1.PeAnnotation.Table.Fonts[row, col],
                // take only half the height of the table cell described by the hotspot
                (hsd.RectHotSpot.Bottom - hsd.RectHotSpot.Top)/2f
                , FontStyle.Regular);
            Graphics g=Pesgo1.CreateGraphics();
            StringBuilder sb=new StringBuilder();
            for (int i = 0; i < Pesgo1.PeAnnotation.Table.ColumnWidth[col]; i++)
            {
                sb.Append("0");
            }
            int desiredWidth= (int)g.MeasureString(sb.ToString(),f).Width;
            g.Dispose();
            desiredWidth =(int)(desiredWidth * 1.4);
            
            
            int left =hsd.RectHotSpot.Left;
            int right = left + desiredWidth;
            
            
            int top = hsd.RectHotSpot.Top;
            int bottom = hsd.RectHotSpot.Bottom ;

            // From here on ValueChanged edits this slice until Leave, a table click or a resize
            // clears the index.
            m_priceUDIndex = row - 1;
            // The editor's earlier font is disposed once replaced; an equal font it keeps, or the
            // chart's own font that it inherits, is not.
            Font oldFont = m_priceUD.Font;
            m_priceUD.Font = f;
            if (m_priceUD.Font != f) f.Dispose(); else if (oldFont != Pesgo1.Font) oldFont.Dispose();
            m_priceUD.Size = new Size(right - left, bottom - top );
            m_priceUD.Location = new Point(left , top);
            
            var formatter = FormattersFactory.GetPriceFormatterCR(_priceBaseCode);
            // no probability can be computed for a user defined price below zero,
            // so negative prices are not allowed
            formatter.MinValue = 0;

            m_priceUD.Properties.Formatter = formatter;
            
            // The handler is detached while the current price is loaded, so opening the editor
            // does not mark the slice fixed or raise OnPriceChanged.
            m_priceUD.ValueChanged -= priceUD_ValueChanged;
            var sliceInfo = getSliceInfo(m_priceUDIndex);
            m_priceUD.Value = Convert.ToDecimal(sliceInfo.Price);
            m_priceUD.ValueChanged += priceUD_ValueChanged;
        }

        /// <summary>
        /// Runs for each user change: writes the formatted price into the cell, switches the slice
        /// to FixedPrice so later price ticks no longer compute it from the market price, and
        /// raises OnPriceChanged with the new value.
        /// </summary>
        void priceUD_ValueChanged(object sender, EventArgs e)
        {
            var ud = sender as OrderEntryControls.PriceSpinEdit;
            if (ud == null || m_priceUDIndex == -1)
                return;
            Pesgo1.PeAnnotation.Table.Text[m_priceUDIndex + 1, (int)AnnotationIndex.Price] = 
                FormattersFactory.GetPriceFormatterCR(_priceBaseCode).FormatPrice((double)ud.Value);
            // this is not pinned
            m_lstPriceHandlers[m_priceUDIndex].Mode=PriceHandler.PriceMode.FixedPrice;
            if (OnPriceChanged != null)
                OnPriceChanged(this, new OnPriceChangedEventArgs(m_priceUDIndex, (real)ud.Value, m_lstPriceHandlers[m_priceUDIndex].PlotID));
            if (!m_bDisableRefresh)
                Pesgo1.Refresh();            
        }
        /// <summary>
        /// Losing focus hides the editor and clears the edited index; the last value stays in
        /// force.
        /// </summary>
        void priceUD_Leave(object sender, EventArgs e)
        {

            m_priceUD.Hide();
            m_priceUDIndex = -1;
        }

        /// <summary>
        /// Ends any line drag, pan or zoom by restoring the sentinels, -1 and int.MaxValue.
        /// </summary>
        private void Pego1_MouseUp(object sender, MouseEventArgs e)
        {
            m_AnnotationMoving = -1;
            _lastPanShift = int.MaxValue;
            _lastZoomShift = int.MaxValue;
        }

        /// <summary>
        /// Last pixel X of an active pan or x-axis zoom drag; int.MaxValue means none is running.
        /// </summary>
        int _lastPanShift = int.MaxValue;
        int _lastZoomShift = int.MaxValue;
        /// <summary>
        /// Left-button press on the hot spot under the last mouse position: the x axis starts a
        /// pan, graph or legend info starts a zoom, and a slice line point starts a drag of that
        /// slice. Only one of these states is set per press.
        /// </summary>
        private void Pesgo1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point cursorPos = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
                int pixelX = cursorPos.X;
                int pixelY = cursorPos.Y;
                // The hot spot is looked up at the last recorded mouse position, not at
                // e.Location.
                Pesgo1.PeFunction.GetHotSpot(pixelX, pixelY);
                HotSpotData hsInfo = Pesgo1.PeFunction.GetHotSpotData();
                // clicking on the x axis area starts panning the graph
                if (hsInfo.Type == HotSpotType.hsXAxis)
                {
                    Pesgo1.Cursor = PTAControls.TextCursors.PanHandShift;
                    _lastPanShift = pixelX;
                    return;
                }
                if (hsInfo.Type == HotSpotType.hsGraphInfo || hsInfo.Type == HotSpotType.hsLegendInfo)
                {
                    Pesgo1.Cursor = PTAControls.TextCursors.PanHandZoom;
                    _lastZoomShift = pixelX;
                    return;
                }
                 if (hsInfo.Type == HotSpotType.hsGraphAnnotation)
                {
                    int annotationIndex = hsInfo.Data1;
                    if (annotationIndex < GraphAnnotationBaseIndex)
                    {
                        // this is not one of our lines, it is the Add or Remove
                        return;
                    }
                    
                    // Each slice owns four annotation slots, so index 109 gives (109 - 100) / 4 =
                    // 2, slice 2's top point, and 108 gives slice 2 as well.
                    m_AnnotationMoving = (annotationIndex - GraphAnnotationBaseIndex) / 4;                    
                }
            }
        }


        /// <summary>
        /// Same mapping as in Pesgo1_MouseDown for the hot spot under the last mouse position;
        /// returns -1 when it is not one of the slice lines.
        /// </summary>
        private int GetAnnotationLineIndex()
        {
            Point cursorPos = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
            int pixelX = cursorPos.X;
            int pixelY = cursorPos.Y;
            int ret_val = -1;
            Pesgo1.PeFunction.GetHotSpot(pixelX, pixelY);
            HotSpotData hsInfo = Pesgo1.PeFunction.GetHotSpotData();
            if (hsInfo.Type == HotSpotType.hsGraphAnnotation)
            {
                int annotationIndex = hsInfo.Data1;
                if (annotationIndex >= GraphAnnotationBaseIndex)
                {
                    ret_val= (annotationIndex - GraphAnnotationBaseIndex) / 4;
                }
            }
            return ret_val;
        }

        /// <summary>
        /// Runs for every move: picks the cursor, applies pan or zoom steps, shows or hides the Add
        /// button, drags the active line and updates the tooltip, in that order.
        /// </summary>
        private void Pego1_MouseMove(object sender, MouseEventArgs e)
        {
            Point cursorPos = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
            int pixelX = cursorPos.X;
            int pixelY = cursorPos.Y;
            
            Pesgo1.PeFunction.GetHotSpot(pixelX, pixelY);
            HotSpotData hsInfo = Pesgo1.PeFunction.GetHotSpotData();

            // if hovering over a moveable slice line, change the cursor
            if (hsInfo.Type == HotSpotType.hsGraphAnnotation || m_AnnotationMoving != -1)
            {                
                // Cursor priority: an annotation hover or an active drag wins, then an active pan,
                // then an active zoom, then plain hovers over the x axis, info areas, table cells
                // other than P/L, and the background.
                Pesgo1.Cursor = System.Windows.Forms.Cursors.SizeWE;
            }
            else if (_lastPanShift != int.MaxValue && m_AnnotationMoving == -1)
            {
                Pesgo1.Cursor = PTAControls.TextCursors.PanHandShift;
            }
            else if (_lastZoomShift != int.MaxValue && m_AnnotationMoving == -1)
            {
                Pesgo1.Cursor = PTAControls.TextCursors.PanHandZoom;
            }
            else if (hsInfo.Type == HotSpotType.hsXAxis && m_AnnotationMoving == -1)//if mouse is on x axis
            {                
                Pesgo1.Cursor = PTAControls.TextCursors.Shift;
            }
            else if (hsInfo.Type == HotSpotType.hsGraphInfo || hsInfo.Type == HotSpotType.hsLegendInfo)
            {
                if(m_AnnotationMoving==-1)
                {
                    Pesgo1.Cursor = PTAControls.TextCursors.Zoom;
                }
                
            }
            else if (hsInfo.Type == HotSpotType.hsTableAnnotation && hsInfo.Data2!=(int)AnnotationIndex.ValuePL)
            {                
                Pesgo1.Cursor = System.Windows.Forms.Cursors.Hand;
            }
            else if (hsInfo.Type == HotSpotType.hsGraphBackground)
            {
                Pesgo1.Cursor = System.Windows.Forms.Cursors.Hand;
            }
            else
            {
                // restore the normal cursor
                Pesgo1.Cursor = System.Windows.Forms.Cursors.Default;
            }
            // can shift the Pego to provide a new cursor settings                       
            Pesgo1.PeUserInterface.Cursor.Hand = (int)Pesgo1.Cursor.Handle;
  
            // Pan and zoom steps are only applied while the left button is held and no line is
            // being dragged, and only inside the graph rectangle horizontally.
            if (e.Button == MouseButtons.Left && m_AnnotationMoving == -1)
            {
                // not dragging a line, and the left mouse button is down
                // check if mouse move is within axis area            
                Rectangle r = Pesgo1.PeFunction.GetRectGraph();
                if (pixelX < r.Left || pixelX > r.Right)
                    return;

                double width = r.Width;

                if (_lastPanShift != int.MaxValue)
                {
                    int pixelDeltaX = pixelX - _lastPanShift;
                    _lastPanShift = pixelX;
                    // The step is the pixel movement as a fraction of the graph width; moving 30
                    // px right across a 600 px wide graph sends 0.05, leftward moves send negative
                    // values. The anchor moves to the current pixel so each event sends only the
                    // new movement.
                    double delta = pixelDeltaX / width;
                    if (OnGraphShift != null)
                        OnGraphShift(this, delta);
                }
                else if(_lastZoomShift != int.MaxValue)
                {
                    int pixelDeltaX = pixelX - _lastZoomShift;
                    _lastZoomShift = pixelX;
                    double delta = pixelDeltaX / width;
                    if (OnXAxisShift != null)
                        OnXAxisShift(this, delta);
                }
                
            }
            if (hsInfo.Type == HotSpotType.hsTableAnnotation)
            {
                int row = hsInfo.Data1;
                int col = hsInfo.Data2;

                // Hovering the header Add cell shows the real button, offset 5 px up and left, 5
                // px taller and 10 px wider than the cell; moving off the table hides it.
                if (row == 0 && col == (int)AnnotationIndex.Add)
                {
                    _btnadd.Left = hsInfo.RectHotSpot.Left - 5;
                    _btnadd.Top = hsInfo.RectHotSpot.Top - 5;
                    _btnadd.Height = hsInfo.RectHotSpot.Bottom - hsInfo.RectHotSpot.Top + 5;
                    _btnadd.Width = hsInfo.RectHotSpot.Right - hsInfo.RectHotSpot.Left + 10;
                    _btnadd.Show();
                }
            }
            else _btnadd.Hide();
            

            // While dragging, the pixel is converted to graph X on y-axis 0 and the line follows
            // it, but only while the pointer is inside the graph rectangle horizontally.
            if (e.Button == MouseButtons.Left && m_AnnotationMoving!=-1)
            {
                // we are dragging a line

                // get the graph x and y coordinates of the mouse move
                double fX = 0.0;
                double fY = 0.0;           
                               
                cursorPos = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
                pixelX = cursorPos.X;
                pixelY = cursorPos.Y;

                // to guarantee that it stays on the screen, 
                // do not allow dragging outside the visible axis are
                Rectangle r =Pesgo1.PeFunction.GetRectGraph();
                if (pixelX < r.Left || pixelX > r.Right)
                    return;


                int nYAxis = 0;
                // nYAxis 0 selects the first y axis; only fX is used afterwards.
                Pesgo1.PeFunction.ConvPixelToGraph(ref nYAxis,ref pixelX, ref pixelY, ref fX, ref fY, false, false, false);

                moveAnnotationLine(m_AnnotationMoving, fX);
               
                if(!m_bDisableRefresh)
                    Pesgo1.Refresh();

                // The slice becomes FixedPrice only when a listener exists; the listener gets the
                // slice index, the new X and the slice's plot.
                if (OnSliceXMoved != null)
                {
                    m_lstPriceHandlers[m_AnnotationMoving].Mode = PriceHandler.PriceMode.FixedPrice;
                    OnSliceXMoved(this, new OnSliceXMovedEventArgs(m_AnnotationMoving, fX,m_lstPriceHandlers[m_AnnotationMoving].PlotID));
                }
                    
            }

            // Italic P/L cells get the MayNotBeReliable tooltip, line hovers get the std-dev text,
            // and anything else clears the tooltip.
            if (hsInfo.Type == HotSpotType.hsTableAnnotation && hsInfo.Data2 == (int)AnnotationIndex.ValuePL && Pesgo1.PeAnnotation.Table.Italic[hsInfo.Data1, (int)AnnotationIndex.ValuePL])
            {
                var text = Resources.MayNotBeReliable;
                if (tooltip.GetToolTip(Pesgo1) != text)
                    tooltip.SetToolTip(Pesgo1, text);
            }
            else if (hsInfo.Type == HotSpotType.hsGraphAnnotation)
            {
                ShowStdDevTooltip();
            }
            else
                tooltip.SetToolTip(Pesgo1, "");
        }     

        /// <summary>
        /// For the line under the mouse, shows how many standard deviations the last market price
        /// lies from the line's price, using the slice's volatility converted by
        /// ConvertFromAnnualToPeriodVolatility for its days to expiry; with zero or negative days
        /// it shows "--". UpdateSlice also calls it after each update.
        /// </summary>
        private void ShowStdDevTooltip()
        {            
            int sliceindex = GetAnnotationLineIndex();
            if (sliceindex != -1)
            {
                var text = string.Format("{0} --", Resources.StandardDeviation);
                if (sliceLines[sliceindex].DaysToExpiry > 0)
                {                    
                    var vol = sliceLines[sliceindex].HistVol;
                    var startPx = sliceLines[sliceindex].Price;
                    var msPx = m_price;
                    var volPeriod = CommonFunctions.ConvertFromAnnualToPeriodVolatility(vol, sliceLines[sliceindex].DaysToExpiry);
                    var stdDevs = CommonFunctions.PriceChangeToNumStdDevs(startPx, msPx, volPeriod);
                    text = string.Format("{0} {1}", Resources.StandardDeviation, stdDevs.ToString("0.0"));
                }
                // Set only when the text differs, so repeated moves over the same line keep the
                // current tooltip.
                if (tooltip.GetToolTip(Pesgo1) != text)
                {
                    tooltip.SetToolTip(Pesgo1, text);
                }
            }
        
        }
        /// <summary>
        /// Enables the header Add cell while fewer than MaxSlices slices exist; at the limit it is
        /// greyed, loses its hot spot and the overlay button is hidden. Called after each add,
        /// update and removal.
        /// </summary>
        private void SetAddHotSpotState()
        {
            if (NumSlices < MaxSlices)
            {                
                Pesgo1.PeAnnotation.Table.Color[0, (int)AnnotationIndex.Add] = ForeColor;
                Pesgo1.PeAnnotation.Table.HotSpot[0, (int)AnnotationIndex.Add] = true;
                Pesgo1.PeAnnotation.Table.Text[0, (int)AnnotationIndex.Add] = Resources.Add;
                Pesgo1.PeAnnotation.Table.Underline[0, (int)AnnotationIndex.Add] = true;
                Pesgo1.PeAnnotation.Table.Bold[0, (int)AnnotationIndex.Add] = true;
            }
            else
            {                
                Pesgo1.PeAnnotation.Table.Color[0, (int)AnnotationIndex.Add] = Color.Gray;
                Pesgo1.PeAnnotation.Table.HotSpot[0, (int)AnnotationIndex.Add] = false;
                Pesgo1.PeAnnotation.Table.Text[0, (int)AnnotationIndex.Add] = Resources.Add;
                Pesgo1.PeAnnotation.Table.Underline[0, (int)AnnotationIndex.Add] = false;
                Pesgo1.PeAnnotation.Table.Bold[0, (int)AnnotationIndex.Add] = true;
                _btnadd.Hide();
            }
        }
        /// <summary>
        /// Switches the chart's working axis to yAxis as a side effect and returns that axis's
        /// manual minimum Y; getYTop does the same for the maximum.
        /// </summary>
        private real getYBottom(int yAxis)
        {            
            Pesgo1.PeGrid.WorkingAxis = yAxis;
            return Pesgo1.PeGrid.Configure.ManualMinY;
        }

        private real getYTop(int yAxis)
        {
            Pesgo1.PeGrid.WorkingAxis = yAxis;
            return Pesgo1.PeGrid.Configure.ManualMaxY;
        }

        /// <summary>
        /// Re-anchors every slice line's bottom and top points to the current manual Y range of
        /// axis 0; X is untouched.
        /// </summary>
        public void OnNewData()
        {
            real dbottom = getYBottom(0);
            real dTop = getYTop(0);
            for (int i = 0; i < NumSlices; i++)
            {
                int[] subindexes = getSubIndexes(i);
                Pesgo1.PeAnnotation.Graph.Y[subindexes[(int)AnnotationLineType.Graph]] = dbottom;
                Pesgo1.PeAnnotation.Graph.Y[subindexes[(int)AnnotationLineType.GraphTop]] = dTop;
            }
        }
        /// <summary>
        /// Copies X, Y, type, color, text and axis of both points from slice from to slice to; the
        /// hot-spot setting is not copied.
        /// </summary>
        private void copyAnnotationLine(int from, int to)
        {
            int[] fromIndices = getSubIndexes(from);
            int[] toIndices = getSubIndexes(to);
            Pesgo1.PeAnnotation.Graph.X[toIndices[(int)AnnotationLineType.Graph]] = Pesgo1.PeAnnotation.Graph.X[fromIndices[0]];
            Pesgo1.PeAnnotation.Graph.Y[toIndices[(int)AnnotationLineType.Graph]] = Pesgo1.PeAnnotation.Graph.Y[fromIndices[0]];
            Pesgo1.PeAnnotation.Graph.Type[toIndices[(int)AnnotationLineType.Graph]] = Pesgo1.PeAnnotation.Graph.Type[fromIndices[0]];
            Pesgo1.PeAnnotation.Graph.Color[toIndices[(int)AnnotationLineType.Graph]] = Pesgo1.PeAnnotation.Graph.Color[fromIndices[0]];
            Pesgo1.PeAnnotation.Graph.Text[toIndices[(int)AnnotationLineType.Graph]] = Pesgo1.PeAnnotation.Graph.Text[fromIndices[0]];
            Pesgo1.PeAnnotation.Graph.Axis[toIndices[(int)AnnotationLineType.Graph]] = Pesgo1.PeAnnotation.Graph.Axis[fromIndices[0]];

            Pesgo1.PeAnnotation.Graph.X[toIndices[(int)AnnotationLineType.GraphTop]] = Pesgo1.PeAnnotation.Graph.X[fromIndices[(int)AnnotationLineType.GraphTop]];
            Pesgo1.PeAnnotation.Graph.Y[toIndices[(int)AnnotationLineType.GraphTop]] = Pesgo1.PeAnnotation.Graph.Y[fromIndices[(int)AnnotationLineType.GraphTop]];
            Pesgo1.PeAnnotation.Graph.Type[toIndices[(int)AnnotationLineType.GraphTop]] = Pesgo1.PeAnnotation.Graph.Type[fromIndices[(int)AnnotationLineType.GraphTop]];
            Pesgo1.PeAnnotation.Graph.Color[toIndices[(int)AnnotationLineType.GraphTop]] = Pesgo1.PeAnnotation.Graph.Color[fromIndices[(int)AnnotationLineType.GraphTop]];
            Pesgo1.PeAnnotation.Graph.Text[toIndices[(int)AnnotationLineType.GraphTop]] = Pesgo1.PeAnnotation.Graph.Text[fromIndices[(int)AnnotationLineType.GraphTop]];
            Pesgo1.PeAnnotation.Graph.Axis[toIndices[(int)AnnotationLineType.GraphTop]] = Pesgo1.PeAnnotation.Graph.Axis[fromIndices[(int)AnnotationLineType.GraphTop]];
        }
        /// <summary>
        /// Moves both points of slice n to X = double.MinValue instead of deleting them;
        /// CreateAnnotationVerticalLine overwrites the slots when a slice is created at that index
        /// again.
        /// </summary>
        private void removeAnnotationLine(int n)
        {
            int[] subindexes = getSubIndexes(n);
            Pesgo1.PeAnnotation.Graph.X[subindexes[(int)AnnotationLineType.Graph]] = double.MinValue;
            Pesgo1.PeAnnotation.Graph.X[subindexes[(int)AnnotationLineType.GraphTop]] = double.MinValue;
        }
        // moves the specified annotation line to this new position
        // coordinates are graph coordinates, not pixels
        private void moveAnnotationLine(int n, real fX)
        {
            // Keeps sliceLines, both annotation points and, when labels are on, the formatted
            // price text in step for slice n.
            int[] subindexes = getSubIndexes(n);
            if (n >= 0)
            {
                sliceLines.UpdateLinePosition(n, fX);
            }
            Pesgo1.PeAnnotation.Graph.X[subindexes[(int)AnnotationLineType.Graph]] = fX;
            Pesgo1.PeAnnotation.Graph.X[subindexes[(int)AnnotationLineType.GraphTop]] = fX;            
            if (m_bShowText)
            {
                Pesgo1.PeAnnotation.Graph.Text[subindexes[(int)AnnotationLineType.Graph]] = FormattersFactory.GetPriceFormatterCR(_priceBaseCode).FormatPrice(fX);
            }
        }

        /// <summary>
        /// Positions within getSubIndexes' array: Graph is the bottom point, GraphTop the top
        /// point.
        /// </summary>
        private enum AnnotationLineType { Graph, GraphTop };
        /// <summary>
        /// Slice n owns slots 100 + 4n to 100 + 4n + 3, so slice 2 gets 108, 109, 110 and 111; only
        /// the first two are written here, and Pesgo1_MouseDown inverts the mapping by integer
        /// division.
        /// </summary>
        private int[] getSubIndexes(int n)
        {
            return new int[] { n * 4+ GraphAnnotationBaseIndex, n * 4 + 1+ GraphAnnotationBaseIndex, n * 4 + 2+ GraphAnnotationBaseIndex, n * 4 + 3+ GraphAnnotationBaseIndex };
        }

        /// <summary>
        /// The color is read from the bottom point, which is the one setSliceColor changes and
        /// getSliceInfo saves.
        /// </summary>
        private Color getSliceColor(int sliceIndex)
        {
            int[] subindexes = getSubIndexes(sliceIndex);
            return Pesgo1.PeAnnotation.Graph.Color[subindexes[(int)AnnotationLineType.Graph]];
        }
        /// <summary>
        /// Changes only the bottom point and the row's Add cell; the top point keeps its old color.
        /// </summary>
        private void setSliceColor(int sliceIndex, Color clr)
        {
            int[] subindexes = getSubIndexes(sliceIndex);
            Pesgo1.PeAnnotation.Graph.Color[subindexes[(int)AnnotationLineType.Graph]] = clr;
            Pesgo1.PeAnnotation.Table.Color[sliceIndex + 1, (int)AnnotationIndex.Add] = clr;
        }

        /// <summary>
        /// Fills dte with the days to expiry for plotId.
        /// </summary>
        public delegate void OnDTENeededHandler(int plotId, out double dte);

        /// <summary>
        /// Raised after FromStream finishes loading every saved slice.
        /// </summary>
        internal void SlicesReset()
        {
            if (OnSlicesReset != null)
                OnSlicesReset(this, EventArgs.Empty);

        }

        /// <summary>
        /// Palette indexed by slice count in NewColor and scanned in order by GetUnusedColor.
        /// </summary>
        static Color[] colors = new Color[]{
            Color.FromArgb(255, 128, 128,0),
            Color.FromArgb(255, 128, 128,0),
            Color.FromArgb(255, 128, 128,0),
            Color.Green, 
            Color.LightBlue,
            Color.Blue,
            Color.Violet,
            Color.SkyBlue,
            Color.Magenta,
            Color.LightCoral,
            Color.LightCyan
        };

        /// <summary>
        /// Clears every slice, then runs the menu handler's reset action as if its menu item had
        /// been clicked.
        /// </summary>
        internal void ResetToDefault()
        {
            RemoveAll();
            m_mnuHandler.ResetToLastPlusMinus5Clicked(this, new EventArgs());
        }

        /// <summary>
        /// Payload of OnSliceXMoved: the dragged slice's index, its new X in graph units and its
        /// plot id, passed as is.
        /// </summary>
        public class OnSliceXMovedEventArgs : EventArgs
        {
            [DebuggerNonUserCode]
            public OnSliceXMovedEventArgs(int index, double x,int plotid)
            {
                this.index = index;
                this.x = x;
                this.PlotID = plotid;
            }

            private double x;
            [DebuggerNonUserCode]
            public double XGraph { get { return x; } }
            private int index ;
            [DebuggerNonUserCode]
            public int Index { get { return index; } }
            [DebuggerNonUserCode]
            public int PlotID { get; set; }
        }

        public class OnPriceChangedEventArgs : EventArgs
        {
            [DebuggerNonUserCode]
            public OnPriceChangedEventArgs(int index, double price, int plotid)
            {
                this.index = index;
                this.price = price;
                // Plot ids of 0 or less become 1, so listeners never see a non-positive plot.
                this.PlotID = plotid <= 0 ? 1 : plotid;
            }

            double price;
            [DebuggerNonUserCode]
            public double Price { get { return price; } }

            private int index;
            [DebuggerNonUserCode]
            public int Index { get { return index; } }
            [DebuggerNonUserCode]
            public int PlotID { get; set; }
        }
    }
}
