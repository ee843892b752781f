// Stand-in for the trading server's data set: typed tables of accounts, real positions, orders and order legs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace OXDoc
{
    public delegate void DataReadyEventHandler(object sender, bool ready);

    /// <summary>Tells whether the server's data has been loaded into the data set.</summary>
    public class OXDataEvents
    {
        public bool DataReady { get; private set; }

        public event DataReadyEventHandler OnDataReady;

        public void SetDataReady(bool ready)
        {
            DataReady = ready;
            DataReadyEventHandler handler = OnDataReady;
            if (handler != null)
            {
                handler(this, ready);
            }
        }
    }

    /// <summary>Base of the typed rows: column access with DBNull as null/default.</summary>
    public abstract class OXRow : DataRow
    {
        protected OXRow(DataRowBuilder builder) : base(builder)
        {
        }

        protected T Get<T>(string column)
        {
            object value = this[column];
            return value == DBNull.Value ? default(T) : (T)value;
        }

        protected T? GetNullable<T>(string column) where T : struct
        {
            object value = this[column];
            return value == DBNull.Value ? (T?)null : (T)value;
        }

        protected void Put(string column, object value)
        {
            this[column] = value ?? DBNull.Value;
        }
    }

    /// <summary>Base of the typed tables: rows of type TRow, enumerable for queries.</summary>
    public abstract class OXTable<TRow> : DataTable, IEnumerable<TRow> where TRow : OXRow
    {
        private readonly Func<DataRowBuilder, TRow> _create;

        protected OXTable(string name, Func<DataRowBuilder, TRow> create) : base(name)
        {
            _create = create;
        }

        protected DataColumn AddColumn(string name, Type type, object defaultValue = null)
        {
            DataColumn column = Columns.Add(name, type);
            if (defaultValue != null)
            {
                column.DefaultValue = defaultValue;
            }
            return column;
        }

        public new TRow NewRow()
        {
            return (TRow)base.NewRow();
        }

        /// <summary>An empty table of the same type (used by Clone and Copy, which add the columns themselves).</summary>
        protected override DataTable CreateInstance()
        {
            var table = (DataTable)Activator.CreateInstance(GetType());
            table.PrimaryKey = new DataColumn[0];
            table.Constraints.Clear();
            table.Columns.Clear();
            return table;
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return _create(builder);
        }

        public IEnumerator<TRow> GetEnumerator()
        {
            foreach (DataRow row in Rows)
            {
                yield return (TRow)row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class OXDataSet : DataSet
    {
        public const string OrderLegsRelation = "Orders_OrderLegs";

        public OXDataSet()
        {
            DataSetName = "OXDataSet";
            Accounts = new AccountsDataTable();
            RealPositions = new RealPositionsDataTable();
            Orders = new OrdersDataTable();
            OrderLegs = new OrderLegsDataTable();
            Tables.Add(Accounts);
            Tables.Add(RealPositions);
            Tables.Add(Orders);
            Tables.Add(OrderLegs);
            Relations.Add(OrderLegsRelation, Orders.OR_OrderIdColumn, OrderLegs.OL_OrderIdColumn);
            DataEvents = new OXDataEvents();
        }

        /// <summary>A data set of the same schema, without rows.</summary>
        public override DataSet Clone()
        {
            // Unlike DataSet.Clone, which copies the set's current schema, this builds a new set
            // from the constructor, so columns, tables, relations or a DataSetName changed after
            // construction are not carried over. DataEvents also starts again with DataReady
            // false.
            return new OXDataSet();
        }

        public AccountsDataTable Accounts { get; private set; }
        public RealPositionsDataTable RealPositions { get; private set; }
        public OrdersDataTable Orders { get; private set; }
        public OrderLegsDataTable OrderLegs { get; private set; }
        public OXDataEvents DataEvents { get; private set; }

        #region Accounts

        /// <summary>Trading accounts: AC_Type is an InstrumentType name (EquityOption or Future).</summary>
        public class AccountsDataTable : OXTable<AccountsRow>
        {
            public AccountsDataTable() : base("Accounts", b => new AccountsRow(b))
            {
                PrimaryKey = new[] { AddColumn("AC_Account", typeof(string)) };
                AddColumn("AC_Type", typeof(string), "EquityOption");
                AddColumn("AC_User", typeof(string));
                AddColumn("AC_Alias", typeof(string));
                AddColumn("AC_ShowAlias", typeof(bool), false);
            }

            public DataColumn AC_AliasColumn { get { return Columns["AC_Alias"]; } }
            public DataColumn AC_ShowAliasColumn { get { return Columns["AC_ShowAlias"]; } }

            public AccountsRow FindByAC_Account(string account)
            {
                return (AccountsRow)Rows.Find(account);
            }
        }

        public class AccountsRow : OXRow
        {
            internal AccountsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string AC_Account { get { return Get<string>("AC_Account"); } set { Put("AC_Account", value); } }
            public string AC_Type { get { return Get<string>("AC_Type"); } set { Put("AC_Type", value); } }
            public string AC_User { get { return Get<string>("AC_User"); } set { Put("AC_User", value); } }
            public string AC_Alias { get { return Get<string>("AC_Alias"); } set { Put("AC_Alias", value); } }
            public bool AC_ShowAlias { get { return Get<bool>("AC_ShowAlias"); } set { Put("AC_ShowAlias", value); } }
        }

        #endregion

        #region Real positions

        /// <summary>Held positions, one row per account and symbol; RP_Quantity is signed (negative short), RP_AvgPrice
        /// the average price paid per unit, RP_CNTRSIZE the contract size (1 for stock).</summary>
        public class RealPositionsDataTable : OXTable<RealPositionsRow>
        {
            public RealPositionsDataTable() : base("RealPositions", b => new RealPositionsRow(b))
            {
                PrimaryKey = new[] { AddColumn("RP_Account", typeof(string)), AddColumn("RP_Symbol", typeof(string)) };
                AddColumn("RP_Underlying", typeof(string));
                AddColumn("RP_Type", typeof(string));
                AddColumn("RP_Quantity", typeof(int), 0);
                AddColumn("RP_AvgPrice", typeof(double), 0.0);
                AddColumn("RP_CNTRSIZE", typeof(int), 1);
                AddColumn("RP_OpenTime", typeof(DateTime));
            }

            public DataColumn RP_QuantityColumn { get { return Columns["RP_Quantity"]; } }

            public RealPositionsRow FindByAccountSymbol(string account, string symbol)
            {
                return (RealPositionsRow)Rows.Find(new object[] { account, symbol });
            }
        }

        public class RealPositionsRow : OXRow
        {
            internal RealPositionsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string RP_Account { get { return Get<string>("RP_Account"); } set { Put("RP_Account", value); } }
            public string RP_Symbol { get { return Get<string>("RP_Symbol"); } set { Put("RP_Symbol", value); } }
            public string RP_Underlying { get { return Get<string>("RP_Underlying"); } set { Put("RP_Underlying", value); } }
            public string RP_Type { get { return Get<string>("RP_Type"); } set { Put("RP_Type", value); } }
            public int RP_Quantity { get { return Get<int>("RP_Quantity"); } set { Put("RP_Quantity", value); } }
            public double RP_AvgPrice { get { return Get<double>("RP_AvgPrice"); } set { Put("RP_AvgPrice", value); } }
            public int RP_CNTRSIZE { get { return Get<int>("RP_CNTRSIZE"); } set { Put("RP_CNTRSIZE", value); } }
            public DateTime? RP_OpenTime { get { return GetNullable<DateTime>("RP_OpenTime"); } set { Put("RP_OpenTime", value); } }
        }

        #endregion

        #region Orders

        /// <summary>Orders sent, newest last. OR_Status is Working, Filled or Cancelled (OR_IsOpen while working);
        /// prices are per spread unit, OR_Quantity the number of units; the legs are in OrderLegs.</summary>
        public class OrdersDataTable : OXTable<OrdersRow>
        {
            public OrdersDataTable() : base("Orders", b => new OrdersRow(b))
            {
                PrimaryKey = new[] { AddColumn("OR_OrderId", typeof(string)) };
                AddColumn("OR_Account", typeof(string));
                AddColumn("OR_Underlying", typeof(string));
                AddColumn("OR_SpreadName", typeof(string));
                AddColumn("OR_Description", typeof(string));
                AddColumn("OR_Side", typeof(string));
                AddColumn("OR_Action", typeof(string));
                AddColumn("OR_Quantity", typeof(int), 0);
                AddColumn("OR_FilledQuantity", typeof(int), 0);
                AddColumn("OR_OrderType", typeof(string));
                AddColumn("OR_LimitPrice", typeof(double));
                AddColumn("OR_StopPrice", typeof(double));
                AddColumn("OR_FillPrice", typeof(double));
                AddColumn("OR_Duration", typeof(string));
                AddColumn("OR_Route", typeof(string));
                AddColumn("OR_AdvancedOptions", typeof(string));
                AddColumn("OR_IsExercise", typeof(bool), false);
                AddColumn("OR_Status", typeof(string));
                AddColumn("OR_IsOpen", typeof(bool), false);
                AddColumn("OR_EnteredTime", typeof(DateTime));
                AddColumn("OR_UpdatedTime", typeof(DateTime));
                AddColumn("OR_MinMove", typeof(double), 0.0);
                AddColumn("OR_BaseCode", typeof(short), (short)0);
                AddColumn("OR_Last", typeof(double), 0.0);
                AddColumn("OR_BigPoint", typeof(double), 1.0);
                AddColumn("OR_ActivationCondition", typeof(string));
                AddColumn("OR_ActivationTime", typeof(DateTime));
                AddColumn("OR_ActivationEndTime", typeof(DateTime));
            }

            public DataColumn OR_OrderIdColumn { get { return Columns["OR_OrderId"]; } }

            public OrdersRow FindByOR_OrderId(string orderId)
            {
                return orderId == null ? null : (OrdersRow)Rows.Find(orderId);
            }
        }

        public class OrdersRow : OXRow
        {
            internal OrdersRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string OR_OrderId { get { return Get<string>("OR_OrderId"); } set { Put("OR_OrderId", value); } }
            public string OR_Account { get { return Get<string>("OR_Account"); } set { Put("OR_Account", value); } }
            public string OR_Underlying { get { return Get<string>("OR_Underlying"); } set { Put("OR_Underlying", value); } }
            public string OR_SpreadName { get { return Get<string>("OR_SpreadName"); } set { Put("OR_SpreadName", value); } }
            public string OR_Description { get { return Get<string>("OR_Description"); } set { Put("OR_Description", value); } }
            public string OR_Side { get { return Get<string>("OR_Side"); } set { Put("OR_Side", value); } }
            public string OR_Action { get { return Get<string>("OR_Action"); } set { Put("OR_Action", value); } }
            public int OR_Quantity { get { return Get<int>("OR_Quantity"); } set { Put("OR_Quantity", value); } }
            public int OR_FilledQuantity { get { return Get<int>("OR_FilledQuantity"); } set { Put("OR_FilledQuantity", value); } }
            public string OR_OrderType { get { return Get<string>("OR_OrderType"); } set { Put("OR_OrderType", value); } }
            public double? OR_LimitPrice { get { return GetNullable<double>("OR_LimitPrice"); } set { Put("OR_LimitPrice", value); } }
            public double? OR_StopPrice { get { return GetNullable<double>("OR_StopPrice"); } set { Put("OR_StopPrice", value); } }
            public double? OR_FillPrice { get { return GetNullable<double>("OR_FillPrice"); } set { Put("OR_FillPrice", value); } }
            public string OR_Duration { get { return Get<string>("OR_Duration"); } set { Put("OR_Duration", value); } }
            public string OR_Route { get { return Get<string>("OR_Route"); } set { Put("OR_Route", value); } }
            public string OR_AdvancedOptions { get { return Get<string>("OR_AdvancedOptions"); } set { Put("OR_AdvancedOptions", value); } }
            public bool OR_IsExercise { get { return Get<bool>("OR_IsExercise"); } set { Put("OR_IsExercise", value); } }
            public string OR_Status { get { return Get<string>("OR_Status"); } set { Put("OR_Status", value); } }
            public bool OR_IsOpen { get { return Get<bool>("OR_IsOpen"); } set { Put("OR_IsOpen", value); } }
            public DateTime? OR_EnteredTime { get { return GetNullable<DateTime>("OR_EnteredTime"); } set { Put("OR_EnteredTime", value); } }
            public DateTime? OR_UpdatedTime { get { return GetNullable<DateTime>("OR_UpdatedTime"); } set { Put("OR_UpdatedTime", value); } }
            public double OR_MinMove { get { return Get<double>("OR_MinMove"); } set { Put("OR_MinMove", value); } }
            public short OR_BaseCode { get { return Get<short>("OR_BaseCode"); } set { Put("OR_BaseCode", value); } }
            public double OR_Last { get { return Get<double>("OR_Last"); } set { Put("OR_Last", value); } }
            public double OR_BigPoint { get { return Get<double>("OR_BigPoint"); } set { Put("OR_BigPoint", value); } }
            public string OR_ActivationCondition { get { return Get<string>("OR_ActivationCondition"); } set { Put("OR_ActivationCondition", value); } }
            public DateTime? OR_ActivationTime { get { return GetNullable<DateTime>("OR_ActivationTime"); } set { Put("OR_ActivationTime", value); } }
            public DateTime? OR_ActivationEndTime { get { return GetNullable<DateTime>("OR_ActivationEndTime"); } set { Put("OR_ActivationEndTime", value); } }

            /// <summary>The order's legs, in leg order.</summary>
            public OrderLegsRow[] GetLegs()
            {
                var legs = new List<OrderLegsRow>();
                foreach (DataRow row in GetChildRows(OrderLegsRelation))
                {
                    legs.Add((OrderLegsRow)row);
                }
                legs.Sort((a, b) => a.OL_LegIndex.CompareTo(b.OL_LegIndex));
                return legs.ToArray();
            }
        }

        #endregion

        #region Order legs

        /// <summary>Legs of the orders: OL_Quantity is the signed total quantity (positive bought), OL_OpenClose
        /// Open or Close, OL_FillPrice the leg's fill.</summary>
        public class OrderLegsDataTable : OXTable<OrderLegsRow>
        {
            public OrderLegsDataTable() : base("OrderLegs", b => new OrderLegsRow(b))
            {
                AddColumn("OL_OrderId", typeof(string));
                AddColumn("OL_LegIndex", typeof(int), 0);
                AddColumn("OL_Symbol", typeof(string));
                AddColumn("OL_Underlying", typeof(string));
                AddColumn("OL_Type", typeof(string));
                AddColumn("OL_Quantity", typeof(int), 0);
                AddColumn("OL_Side", typeof(string));
                AddColumn("OL_OpenClose", typeof(string));
                AddColumn("OL_FillPrice", typeof(double));
                AddColumn("OL_CNTRSIZE", typeof(int), 1);
                AddColumn("OL_Expiration", typeof(DateTime));
                AddColumn("OL_Strike", typeof(double));
                AddColumn("OL_OptionType", typeof(string));
            }

            public DataColumn OL_OrderIdColumn { get { return Columns["OL_OrderId"]; } }
        }

        public class OrderLegsRow : OXRow
        {
            internal OrderLegsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string OL_OrderId { get { return Get<string>("OL_OrderId"); } set { Put("OL_OrderId", value); } }
            public int OL_LegIndex { get { return Get<int>("OL_LegIndex"); } set { Put("OL_LegIndex", value); } }
            public string OL_Symbol { get { return Get<string>("OL_Symbol"); } set { Put("OL_Symbol", value); } }
            public string OL_Underlying { get { return Get<string>("OL_Underlying"); } set { Put("OL_Underlying", value); } }
            public string OL_Type { get { return Get<string>("OL_Type"); } set { Put("OL_Type", value); } }
            public int OL_Quantity { get { return Get<int>("OL_Quantity"); } set { Put("OL_Quantity", value); } }
            public string OL_Side { get { return Get<string>("OL_Side"); } set { Put("OL_Side", value); } }
            public string OL_OpenClose { get { return Get<string>("OL_OpenClose"); } set { Put("OL_OpenClose", value); } }
            public double? OL_FillPrice { get { return GetNullable<double>("OL_FillPrice"); } set { Put("OL_FillPrice", value); } }
            public int OL_CNTRSIZE { get { return Get<int>("OL_CNTRSIZE"); } set { Put("OL_CNTRSIZE", value); } }
            public DateTime? OL_Expiration { get { return GetNullable<DateTime>("OL_Expiration"); } set { Put("OL_Expiration", value); } }
            public double? OL_Strike { get { return GetNullable<double>("OL_Strike"); } set { Put("OL_Strike", value); } }
            public string OL_OptionType { get { return Get<string>("OL_OptionType"); } set { Put("OL_OptionType", value); } }
        }

        #endregion
    }
}
