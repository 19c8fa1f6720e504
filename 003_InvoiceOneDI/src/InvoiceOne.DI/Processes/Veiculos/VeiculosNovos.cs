/*
 * Maps rows of the table named in Definition.TableName onto typed properties through Nampula.DI's
 * TableAdapter. Each column is described three times: its name in FieldsName, its description in
 * FieldsDescription (the same text), and a private TableAdapterField built from both plus either a
 * number or a DbType. Each public property reads its field with the getter that matches the
 * property's C# type and writes by assigning Value. This means a property's type, its getter and
 * its field's DbType must change together. Instances are created for a company database, empty, or
 * as a copy of another instance.
 */
using System.Data;
using Nampula.DI;
using System;

namespace InvoiceOne.DI.Processes.Veiculos
{
    public class VeiculosNovos : TableAdapter
    {
        /// <summary>
        /// Both the company-database constructor and the parameterless constructor pass this name
        /// to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "OSRN";
        }

        /// <summary>
        /// Column names used as the first TableAdapterField argument. Renaming a column means
        /// changing the entry here and its twin in FieldsDescription.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string ItemCode = "ItemCode";
            public static readonly string SysNumber = "SysNumber";
            public static readonly string DistNumber = "DistNumber";
            public static readonly string MnfSerial = "MnfSerial";
            public static readonly string U_TX_tpOp = "U_TX_tpOp";
            public static readonly string U_TX_cCor = "U_TX_cCor";
            public static readonly string U_TX_xCor = "U_TX_xCor";
            public static readonly string U_TX_Pot = "U_TX_Pot";
            public static readonly string U_TX_Cilin = "U_TX_Cilin";
            public static readonly string U_TX_tpComb = "U_TX_tpComb";
            public static readonly string U_TX_nMotor = "U_TX_nMotor";
            public static readonly string U_TX_dist = "U_TX_dist";
            public static readonly string U_TX_anoMod = "U_TX_anoMod";
            public static readonly string U_TX_anoFab = "U_TX_anoFab";
            public static readonly string U_TX_tpPint = "U_TX_tpPint";
            public static readonly string U_TX_tpVeic = "U_TX_tpVeic";
            public static readonly string U_TX_espVeic = "U_TX_espVeic";
            public static readonly string U_TX_VIN = "U_TX_VIN";
            public static readonly string U_TX_condVeic = "U_TX_condVeic";
            public static readonly string U_TX_cMod = "U_TX_cMod";
            public static readonly string U_TX_cCorDENATRAN = "U_TX_cCorDENATRAN";
            public static readonly string U_TX_lota = "U_TX_lota";
            public static readonly string U_TX_tpRest = "U_TX_tpRest";
            public static readonly string U_TX_Placa = "U_TX_Placa";
            public static readonly string U_TX_pesoL = "U_TX_pesoL";
            public static readonly string U_TX_pesoB = "U_TX_pesoB";
            public static readonly string U_TX_CMT = "U_TX_CMT";

        }

        /// <summary>
        /// Passed as the second TableAdapterField argument. Every entry repeats its column name
        /// exactly.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string ItemCode = "ItemCode";
            public static readonly string SysNumber = "SysNumber";
            public static readonly string DistNumber = "DistNumber";
            public static readonly string MnfSerial = "MnfSerial";
            public static readonly string U_TX_tpOp = "U_TX_tpOp";
            public static readonly string U_TX_cCor = "U_TX_cCor";
            public static readonly string U_TX_xCor = "U_TX_xCor";
            public static readonly string U_TX_Pot = "U_TX_Pot";
            public static readonly string U_TX_Cilin = "U_TX_Cilin";
            public static readonly string U_TX_tpComb = "U_TX_tpComb";
            public static readonly string U_TX_nMotor = "U_TX_nMotor";
            public static readonly string U_TX_dist = "U_TX_dist";
            public static readonly string U_TX_anoMod = "U_TX_anoMod";
            public static readonly string U_TX_anoFab = "U_TX_anoFab";
            public static readonly string U_TX_tpPint = "U_TX_tpPint";
            public static readonly string U_TX_tpVeic = "U_TX_tpVeic";
            public static readonly string U_TX_espVeic = "U_TX_espVeic";
            public static readonly string U_TX_VIN = "U_TX_VIN";
            public static readonly string U_TX_condVeic = "U_TX_condVeic";
            public static readonly string U_TX_cMod = "U_TX_cMod";
            public static readonly string U_TX_cCorDENATRAN = "U_TX_cCorDENATRAN";
            public static readonly string U_TX_lota = "U_TX_lota";
            public static readonly string U_TX_tpRest = "U_TX_tpRest";
            public static readonly string U_TX_Placa = "U_TX_Placa";
            public static readonly string U_TX_pesoL = "U_TX_pesoL";
            public static readonly string U_TX_pesoB = "U_TX_pesoB";
            public static readonly string U_TX_CMT = "U_TX_CMT";

        }


        /// <summary>
        /// Fields given a number as their third argument back string properties read with
        /// GetString. Fields given DbType.Int32 or DbType.Decimal back int or decimal properties
        /// read with GetInt32 or GetDecimal.
        /// </summary>
        private TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 20);
        /// <summary>
        /// SysNumber is the one Int32 among the first four columns; ItemCode, DistNumber and
        /// MnfSerial are strings.
        /// </summary>
        private TableAdapterField m_SysNumber = new TableAdapterField(FieldsName.SysNumber, FieldsDescription.SysNumber, DbType.Int32);
        private TableAdapterField m_DistNumber = new TableAdapterField(FieldsName.DistNumber, FieldsDescription.DistNumber, 36);
        private TableAdapterField m_MnfSerial = new TableAdapterField(FieldsName.MnfSerial, FieldsDescription.MnfSerial, 36);
        private TableAdapterField m_U_TX_tpOp = new TableAdapterField(FieldsName.U_TX_tpOp, FieldsDescription.U_TX_tpOp, 2);
        private TableAdapterField m_U_TX_cCor = new TableAdapterField(FieldsName.U_TX_cCor, FieldsDescription.U_TX_cCor, 10);
        private TableAdapterField m_U_TX_xCor = new TableAdapterField(FieldsName.U_TX_xCor, FieldsDescription.U_TX_xCor, 40);
        private TableAdapterField m_U_TX_Pot = new TableAdapterField(FieldsName.U_TX_Pot, FieldsDescription.U_TX_Pot, 4);
        private TableAdapterField m_U_TX_Cilin = new TableAdapterField(FieldsName.U_TX_Cilin, FieldsDescription.U_TX_Cilin, 4);
        private TableAdapterField m_U_TX_tpComb = new TableAdapterField(FieldsName.U_TX_tpComb, FieldsDescription.U_TX_tpComb, 2);
        private TableAdapterField m_U_TX_nMotor = new TableAdapterField(FieldsName.U_TX_nMotor, FieldsDescription.U_TX_nMotor, 21);
        private TableAdapterField m_U_TX_dist = new TableAdapterField(FieldsName.U_TX_dist, FieldsDescription.U_TX_dist, 4);
        /// <summary>
        /// The two year columns are declared Int32, so their properties are int rather than string.
        /// </summary>
        private TableAdapterField m_U_TX_anoMod = new TableAdapterField(FieldsName.U_TX_anoMod, FieldsDescription.U_TX_anoMod, DbType.Int32);
        private TableAdapterField m_U_TX_anoFab = new TableAdapterField(FieldsName.U_TX_anoFab, FieldsDescription.U_TX_anoFab, DbType.Int32);
        private TableAdapterField m_U_TX_tpPint = new TableAdapterField(FieldsName.U_TX_tpPint, FieldsDescription.U_TX_tpPint, 2);
        private TableAdapterField m_U_TX_tpVeic = new TableAdapterField(FieldsName.U_TX_tpVeic, FieldsDescription.U_TX_tpVeic, 2);
        private TableAdapterField m_U_TX_espVeic = new TableAdapterField(FieldsName.U_TX_espVeic, FieldsDescription.U_TX_espVeic, 2);
        private TableAdapterField m_U_TX_VIN = new TableAdapterField(FieldsName.U_TX_VIN, FieldsDescription.U_TX_VIN, 2);
        private TableAdapterField m_U_TX_condVeic = new TableAdapterField(FieldsName.U_TX_condVeic, FieldsDescription.U_TX_condVeic, 2);
        private TableAdapterField m_U_TX_cMod = new TableAdapterField(FieldsName.U_TX_cMod, FieldsDescription.U_TX_cMod, 6);
        private TableAdapterField m_U_TX_cCorDENATRAN = new TableAdapterField(FieldsName.U_TX_cCorDENATRAN, FieldsDescription.U_TX_cCorDENATRAN, 2);
        private TableAdapterField m_U_TX_lota = new TableAdapterField(FieldsName.U_TX_lota, FieldsDescription.U_TX_lota, 3);
        private TableAdapterField m_U_TX_tpRest = new TableAdapterField(FieldsName.U_TX_tpRest, FieldsDescription.U_TX_tpRest, 2);
        private TableAdapterField m_U_TX_Placa = new TableAdapterField(FieldsName.U_TX_Placa, FieldsDescription.U_TX_Placa, 8);
        /// <summary>
        /// The last three columns are the decimal-typed ones, and their properties read through
        /// GetDecimal.
        /// </summary>
        private TableAdapterField m_U_TX_pesoL = new TableAdapterField(FieldsName.U_TX_pesoL, FieldsDescription.U_TX_pesoL, DbType.Decimal);
        private TableAdapterField m_U_TX_pesoB = new TableAdapterField(FieldsName.U_TX_pesoB, FieldsDescription.U_TX_pesoB, DbType.Decimal);
        private TableAdapterField m_U_TX_CMT = new TableAdapterField(FieldsName.U_TX_CMT, FieldsDescription.U_TX_CMT, DbType.Decimal);
        /// <summary>
        /// Binds to the given company database through the base constructor and also stores the
        /// name in DBName.
        /// </summary>
        public VeiculosNovos(string pCompanyDb)
            : base(pCompanyDb, Definition.TableName)
        {
            DBName = pCompanyDb;
        }

        /// <summary>
        /// Passes the table name and false to the base constructor. No DBName is assigned here.
        /// </summary>
        public VeiculosNovos()
            : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the table name is set, then calls CopyBy
        /// with the given instance.
        /// </summary>
        public VeiculosNovos(VeiculosNovos pVeiculosNovos) : this()
        {
            CopyBy(pVeiculosNovos);
        }

        /// <summary>
        /// Reads and writes go straight through m_ItemCode. The property does no trimming or
        /// validation.
        /// </summary>
        public string ItemCode
        {
            get { return m_ItemCode.GetString(); }
            set { m_ItemCode.Value = value; }
        }

        /// <summary>
        /// The setter stores the int as the field's Value, and the getter reads it back with
        /// GetInt32.
        /// </summary>
        public int SysNumber
        {
            get { return m_SysNumber.GetInt32(); }
            set { m_SysNumber.Value = value; }
        }

        public string DistNumber
        {
            get { return m_DistNumber.GetString(); }
            set { m_DistNumber.Value = value; }
        }

        public string MnfSerial
        {
            get { return m_MnfSerial.GetString(); }
            set { m_MnfSerial.Value = value; }
        }

        /// <summary>
        /// Like every U_TX_ property, this is a thin wrapper whose property name, column name and
        /// description are the same string.
        /// </summary>
        public string U_TX_tpOp
        {
            get { return m_U_TX_tpOp.GetString(); }
            set { m_U_TX_tpOp.Value = value; }
        }

        public string U_TX_cCor
        {
            get { return m_U_TX_cCor.GetString(); }
            set { m_U_TX_cCor.Value = value; }
        }

        public string U_TX_xCor
        {
            get { return m_U_TX_xCor.GetString(); }
            set { m_U_TX_xCor.Value = value; }
        }

        public string U_TX_Pot
        {
            get { return m_U_TX_Pot.GetString(); }
            set { m_U_TX_Pot.Value = value; }
        }

        public string U_TX_Cilin
        {
            get { return m_U_TX_Cilin.GetString(); }
            set { m_U_TX_Cilin.Value = value; }
        }

        public string U_TX_tpComb
        {
            get { return m_U_TX_tpComb.GetString(); }
            set { m_U_TX_tpComb.Value = value; }
        }

        public string U_TX_nMotor
        {
            get { return m_U_TX_nMotor.GetString(); }
            set { m_U_TX_nMotor.Value = value; }
        }

        public string U_TX_dist
        {
            get { return m_U_TX_dist.GetString(); }
            set { m_U_TX_dist.Value = value; }
        }

        /// <summary>
        /// An int property over an Int32 field. Making it a string would also require changing the
        /// field's DbType and getter.
        /// </summary>
        public int U_TX_anoMod
        {
            get { return m_U_TX_anoMod.GetInt32(); }
            set { m_U_TX_anoMod.Value = value; }
        }

        public int U_TX_anoFab
        {
            get { return m_U_TX_anoFab.GetInt32(); }
            set { m_U_TX_anoFab.Value = value; }
        }

        public string U_TX_tpPint
        {
            get { return m_U_TX_tpPint.GetString(); }
            set { m_U_TX_tpPint.Value = value; }
        }

        public string U_TX_tpVeic
        {
            get { return m_U_TX_tpVeic.GetString(); }
            set { m_U_TX_tpVeic.Value = value; }
        }

        public string U_TX_espVeic
        {
            get { return m_U_TX_espVeic.GetString(); }
            set { m_U_TX_espVeic.Value = value; }
        }

        /// <summary>
        /// A string property over a field whose third argument is 2, read with GetString like the
        /// other numbered fields.
        /// </summary>
        public string U_TX_VIN
        {
            get { return m_U_TX_VIN.GetString(); }
            set { m_U_TX_VIN.Value = value; }
        }

        public string U_TX_condVeic
        {
            get { return m_U_TX_condVeic.GetString(); }
            set { m_U_TX_condVeic.Value = value; }
        }

        public string U_TX_cMod
        {
            get { return m_U_TX_cMod.GetString(); }
            set { m_U_TX_cMod.Value = value; }
        }

        public string U_TX_cCorDENATRAN
        {
            get { return m_U_TX_cCorDENATRAN.GetString(); }
            set { m_U_TX_cCorDENATRAN.Value = value; }
        }

        public string U_TX_lota
        {
            get { return m_U_TX_lota.GetString(); }
            set { m_U_TX_lota.Value = value; }
        }

        public string U_TX_tpRest
        {
            get { return m_U_TX_tpRest.GetString(); }
            set { m_U_TX_tpRest.Value = value; }
        }

        public string U_TX_Placa
        {
            get { return m_U_TX_Placa.GetString(); }
            set { m_U_TX_Placa.Value = value; }
        }

        /// <summary>
        /// Decimal properties pair with the DbType.Decimal fields, and assigning a decimal sets the
        /// field's Value directly.
        /// </summary>
        public decimal U_TX_pesoL
        {
            get { return m_U_TX_pesoL.GetDecimal(); }
            set { m_U_TX_pesoL.Value = value; }
        }

        public decimal U_TX_pesoB
        {
            get { return m_U_TX_pesoB.GetDecimal(); }
            set { m_U_TX_pesoB.Value = value; }
        }

        /// <summary>
        /// The last mapped column. Adding a column means adding a FieldsName entry, a
        /// FieldsDescription entry, a private field and a property like this one.
        /// </summary>
        public decimal U_TX_CMT
        {
            get { return m_U_TX_CMT.GetDecimal(); }
            set { m_U_TX_CMT.Value = value; }
        }
    }
}
