// Stand-in for the trading server's position services: the positions held, per symbol and account.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AnalyzerInterface;

namespace OXDoc
{
    /// <summary>A held position of one account in one symbol.</summary>
    public class PositionInfo
    {
        public string Account { get; set; }
        public string Symbol { get; set; }
        public string Underlying { get; set; }
        public InstrumentType Type { get; set; }
        /// <summary>Signed: negative for a short position.</summary>
        public int Quantity { get; set; }
        public double AvgPrice { get; set; }
        public int ContractSize { get; set; }

        /// <summary>What the position cost: average price x contract size x signed quantity.</summary>
        public double TradeCost
        {
            get { return AvgPrice * ContractSize * Quantity; }
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} @ {3}", Account, Quantity, Symbol, AvgPrice);
        }
    }

    /// <summary>Positions held, by symbol and account.</summary>
    public interface IPositionInfoProvider
    {
        /// <summary>The positions in a symbol, one per account that holds it.</summary>
        IList<PositionInfo> GetPositions(string symbol);

        /// <summary>Net signed quantity held in a symbol by the account, or by all accounts when account is null.</summary>
        int GetQuantity(string symbol, string account = null);

        /// <summary>All positions on an underlying (the underlying itself and its options or futures).</summary>
        IList<PositionInfo> GetUnderlyingPositions(string underlying);

        /// <summary>Raised after any position changed, was added or removed.</summary>
        event EventHandler PositionsChanged;
    }

    /// <summary>Positions read from the data set's RealPositions table.</summary>
    public class PositionInfoProvider : IPositionInfoProvider
    {
        private readonly OXDataSet _dataSet;

        public PositionInfoProvider(OXDataSet dataSet)
        {
            _dataSet = dataSet;
            _dataSet.RealPositions.RowChanged += (s, e) => RaiseChanged();
            _dataSet.RealPositions.RowDeleted += (s, e) => RaiseChanged();
            _dataSet.RealPositions.TableCleared += (s, e) => RaiseChanged();
        }

        public event EventHandler PositionsChanged;

        private IEnumerable<OXDataSet.RealPositionsRow> CurrentRows
        {
            get
            {
                return _dataSet.RealPositions.Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached);
            }
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public IList<PositionInfo> GetPositions(string symbol)
        {
            return CurrentRows.Where(r => Same(r.RP_Symbol, symbol) && r.RP_Quantity != 0).Select(ToInfo).ToList();
        }

        public int GetQuantity(string symbol, string account = null)
        {
            return CurrentRows.Where(r => Same(r.RP_Symbol, symbol) && (account == null || r.RP_Account == account))
                .Sum(r => r.RP_Quantity);
        }

        public IList<PositionInfo> GetUnderlyingPositions(string underlying)
        {
            return CurrentRows.Where(r => (Same(r.RP_Underlying, underlying) || Same(r.RP_Symbol, underlying)) && r.RP_Quantity != 0)
                .Select(ToInfo).ToList();
        }

        private static PositionInfo ToInfo(OXDataSet.RealPositionsRow row)
        {
            InstrumentType type;
            Enum.TryParse(row.RP_Type, true, out type);
            return new PositionInfo
            {
                Account = row.RP_Account,
                Symbol = row.RP_Symbol,
                Underlying = row.RP_Underlying,
                Type = type,
                Quantity = row.RP_Quantity,
                AvgPrice = row.RP_AvgPrice,
                ContractSize = row.RP_CNTRSIZE,
            };
        }

        private void RaiseChanged()
        {
            EventHandler handler = PositionsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
