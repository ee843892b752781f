/*
 * Watches the last price of one symbol through a MarketDataReader that requests only the Last
 * field. Setting Symbol replaces the subscription. Each data tick copies the instrument's last
 * price into Price, rounds it to the symbol's price increment, and raises PriceChanged only when
 * that rounded value differs from the one seen before.
 */
using AnalyzerInterface;
using MarketDataEngine;
using System;

namespace PTAnalyzer
{
    public class SymbolPriceMonitor
    {
        private IInstrumentsDataSet InstrumentsSet;
        /// <summary>
        /// Last rounded price reported; starts at zero, so a first tick that rounds to zero raises
        /// no event.
        /// </summary>
        private double _roundedPrice;
        MarketDataReader _reader;
        private string _symbol;

        public double Price { get; private set; }

        public SymbolPriceMonitor(IInstrumentsDataSet instruments)
        {
            InstrumentsSet = instruments;
            _reader = new MarketDataReader(InstrumentsSet.Instruments);
            _reader.AddField(OptionsCache.Instrument.Names.Last.FieldName);
            _reader.DataTick += _reader_DataTick;
        }

        public String Symbol
        {
            get { return _symbol; }
            set { setAnalyzingSymbol(value); }
        }

        public IInstrument CurrentInstrument
        {
            get
            {
                return InstrumentsSet.Instruments.BySymbol(Symbol);
            }
        }

        private void setAnalyzingSymbol(String symbol)
        {
            _symbol = symbol;
            // Old subscriptions are cleared even for a null or empty symbol, which leaves nothing
            // subscribed.
            _reader.RemoveAllSymbols();
            if (!String.IsNullOrEmpty(_symbol))
            {
                _reader.AddSymbol(_symbol);
            }
        }

        void _reader_DataTick(DataTickEventArgs e)
        {
            var instrument = InstrumentsSet.Instruments.BySymbol(Symbol);
            if (instrument == null) return;
            // Price updates on every tick, even when no event follows, so it can differ from the
            // last value that was reported.
            Price = instrument.Last.Value;
            var priceCR = AnalyzerInterface.FormattersFactory.GetPriceFormatterCR(instrument.BaseCode.Value);
            var incr = priceCR.Increment;
            var roundedPrice =  MathHelper.AdjustPriceToIncrement(Price, Convert.ToDouble(incr));
            // Ticks that round to the same increment step are swallowed here.
            if (_roundedPrice == roundedPrice) 
                return;
            _roundedPrice = roundedPrice;
            if(PriceChanged != null)
            {
                PriceChanged(this, EventArgs.Empty);
            }
        }
        
        public delegate void PriceChangedEventHandler(object sender, EventArgs e);
        public event PriceChangedEventHandler PriceChanged;
    }

}
