// Stand-in for the maker's spreads: a list of legs (an instrument and a signed ratio) with a name, side and description.
using System.Collections.Generic;
using System.Linq;

namespace AnalyzerInterface
{
    public interface ISpreadLeg
    {
        /// <summary>The leg's instrument.</summary>
        IInstrument DataRow { get; }
        /// <summary>Signed quantity: positive bought, negative sold.</summary>
        int Ratio { get; set; }
        /// <summary>A new leg on the same instrument with the same ratio.</summary>
        ISpreadLeg Clone();
    }

    public interface ISpread
    {
        int SpreadID { get; set; }
        string Name { get; set; }
        Side Side { get; set; }
        string Description { get; set; }
        List<ISpreadLeg> Legs { get; }
    }

    /// <summary>Provides the spread that a control currently shows (e.g. the order bar's).</summary>
    public interface ISpreadProvider
    {
        ISpread Spread { get; }
    }

    public class Spread : ISpread
    {
        public class Leg : ISpreadLeg
        {
            public Leg(IInstrument instrument, int ratio)
            {
                DataRow = instrument;
                Ratio = ratio;
            }

            public int Id { get; set; }
            public IInstrument DataRow { get; private set; }
            public int Ratio { get; set; }

            public virtual ISpreadLeg Clone()
            {
                return new Leg(DataRow, Ratio) { Id = Id };
            }

            public override string ToString()
            {
                return (Ratio > 0 ? "+" : "") + Ratio + " " + (DataRow == null ? "" : DataRow.Symbol.Value);
            }
        }

        public Spread()
        {
            Legs = new List<ISpreadLeg>();
        }

        /// <summary>A copy with copies of the other spread's legs.</summary>
        public Spread(ISpread other) : this()
        {
            SpreadID = other.SpreadID;
            Name = other.Name;
            Side = other.Side;
            Description = other.Description;
            Legs.AddRange(other.Legs.Select(l => l.Clone()));
        }

        public Spread(IEnumerable<ISpreadLeg> legs) : this()
        {
            Legs.AddRange(legs);
        }

        public int SpreadID { get; set; }
        public string Name { get; set; }
        public Side Side { get; set; }
        public string Description { get; set; }
        public List<ISpreadLeg> Legs { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? SpreadHelper.GetDescription(this) : Description;
        }
    }

    /// <summary>A spread whose price the user set (it becomes the order's limit and stop price).</summary>
    public class UserPricedSpread : Spread
    {
        public double UserPrice { get; set; }
    }

    /// <summary>A leg of a real (held) position: the ratio is the held quantity.</summary>
    public class RealPositionLeg : Spread.Leg
    {
        public RealPositionLeg(IInstrument instrument, int quantity) : base(instrument, quantity)
        {
        }

        public override ISpreadLeg Clone()
        {
            return new RealPositionLeg(DataRow, Ratio) { Id = Id };
        }
    }

    /// <summary>Real positions held in an account, with what they cost: the sum of average price x contract size x
    /// signed quantity (a short position's cost is negative).</summary>
    public class RealPositionSpread : Spread
    {
        public RealPositionSpread()
        {
        }

        public RealPositionSpread(ISpread other) : base(other)
        {
            var real = other as RealPositionSpread;
            if (real != null)
            {
                Account = real.Account;
                TradeCost = real.TradeCost;
            }
        }

        public string Account { get; set; }
        public double TradeCost { get; set; }
    }
}
