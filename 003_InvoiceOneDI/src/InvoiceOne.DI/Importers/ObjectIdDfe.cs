/*
 * Describes one row of the ObjectIdDfe table, which lists document object types. Each row holds a
 * numeric code, a three-letter table suffix, a matching suffix for the return document, display
 * names, a purchase or sales flag and a one-letter address type. The constructor subscribes to
 * OnBeforeLoadValues, and the handler builds one row for each entry of a fixed twelve-entry
 * dictionary and adds it to InicialValues for the base adapter. Each property reads or writes its
 * TableAdapterField. GetByKey(Int32) sets Code before calling the base lookup, and the two
 * GetDocTypes methods read all rows through DBInvOne.GetAll and keep one row per TableSuffix.
 */
namespace InvoiceOne.DI.Importers
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using Nampula.DI;
	using Nampula.DI.B1.Documents;

	public class ObjectIdDfe : TableAdapter
	{
		/// <summary>
		/// Code is the key that GetByKey(Int32) assigns before the base lookup runs.
		/// </summary>
		readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, null, DbType.Int32, 11, 0, true);
		readonly TableAdapterField m_TableSuffix = new TableAdapterField(FieldsName.TableSuffix, null, 3);
		readonly TableAdapterField m_TableSuffixDev = new TableAdapterField(FieldsName.TableSuffixDev, null, 3);
		readonly TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, null, 100);
		readonly TableAdapterField m_ShortName = new TableAdapterField(FieldsName.ShortName, null, 50);
		readonly TableAdapterField m_InternalName = new TableAdapterField(FieldsName.InternalName, null, 100);
		/// <summary>
		/// Trans is stored as a number, 0 for purchase and 1 for sales, and the Trans property
		/// converts it.
		/// </summary>
		readonly TableAdapterField m_Trans = new TableAdapterField(FieldsName.Trans, null, DbType.Int32);
		/// <summary>
		/// Holds the one-letter value from the handler's dictionary, "S" or "B".
		/// </summary>
		readonly TableAdapterField m_AddrType = new TableAdapterField(FieldsName.AddrType, null, 1);

		public ObjectIdDfe() : base("ObjectIdDfe")
		{
			// Because the handler is attached in the constructor, each instance builds its own
			// initial rows whenever the base adapter raises OnBeforeLoadValues.
			OnBeforeLoadValues += ObjectId_OnBeforeLoadValues;
			this.InicialValue = true;
		}

		private void ObjectId_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
		{
			// The first two keys are negated enum values, which give extra rows for
			// oPurchaseInvoices and oInvoices whose codes are the negatives of the normal ones;
			// the dictionary initializer throws ArgumentException if two keys ever share a value.
			var dicionarioDeTiposEDocumentos = new Dictionary<eDocumentObjectType, string> {
				{ (eDocumentObjectType)(-(int)eDocumentObjectType.oPurchaseInvoices) , "B" },
				{ (eDocumentObjectType)(-(int)eDocumentObjectType.oInvoices) , "S" },
				{ eDocumentObjectType.oInvoices , "S" },
				{ eDocumentObjectType.oCreditNotes , "S" },
				{ eDocumentObjectType.oDeliveryNotes , "S" },
				{ eDocumentObjectType.oReturns , "S" },
				{ eDocumentObjectType.oOrders , "S" },
				{ eDocumentObjectType.oPurchaseInvoices , "B" },
				{ eDocumentObjectType.oPurchaseCreditNotes , "B" },
				{ eDocumentObjectType.oPurchaseDeliveryNotes , "B" },
				{ eDocumentObjectType.oPurchaseReturns , "B" },
				{ eDocumentObjectType.oPurchaseOrders , "B" },
			};

			foreach (var item in dicionarioDeTiposEDocumentos)
			{
				var lObjetoId = DBInvOne.CreateObject<ObjectIdDfe>();
				// Convert.ToInt16 throws OverflowException for an enum value outside the Int16
				// range; a key whose value is 13 yields Code 13, and its negated twin yields -13.
				lObjetoId.Code = Convert.ToInt16(item.Key);
				lObjetoId.Name = DocumentObjectType.GetName(item.Key);
				lObjetoId.TableSuffix = DocumentObjectType.GetTableNameSufix(item.Key);

				// Chooses the suffix of the matching return document; each of the twelve keys has
				// a case, and oReturns reuses its own TableSuffix.
				switch (item.Key)
				{
					case (eDocumentObjectType)(-(int)eDocumentObjectType.oPurchaseInvoices):
						lObjetoId.TableSuffixDev = "RPC";
						break;
					case (eDocumentObjectType)(-(int)eDocumentObjectType.oInvoices):
					case eDocumentObjectType.oInvoices:
					case eDocumentObjectType.oCreditNotes:
						lObjetoId.TableSuffixDev = "RIN";
						break;
					case eDocumentObjectType.oDeliveryNotes:
						lObjetoId.TableSuffixDev = "RDN";
						break;
					case eDocumentObjectType.oPurchaseInvoices:
					case eDocumentObjectType.oPurchaseCreditNotes:
					case eDocumentObjectType.oPurchaseReturns:
						lObjetoId.TableSuffixDev = "RPC";
						break;
					case eDocumentObjectType.oPurchaseDeliveryNotes:
						lObjetoId.TableSuffixDev = "RPD";
						break;
					case eDocumentObjectType.oOrders:
						lObjetoId.TableSuffixDev = "RDR";
						break;
					case eDocumentObjectType.oPurchaseOrders:
						lObjetoId.TableSuffixDev = "POR";
						break;
					case eDocumentObjectType.oReturns:
						lObjetoId.TableSuffixDev = lObjetoId.TableSuffix;
						break;
				}

				// Matches on the stored Code rather than the key, which works because Code holds
				// the same number as the enum value it came from.
				switch (lObjetoId.Code)
				{
					case (int)(eDocumentObjectType)(-(int)eDocumentObjectType.oPurchaseInvoices):
						lObjetoId.ShortName = "Entrada (R/F)";
						break;

					case (int)(eDocumentObjectType)(-(int)eDocumentObjectType.oInvoices):
						lObjetoId.ShortName = "Saida (R/F)";
						break;

					case (int)eDocumentObjectType.oInvoices:
						lObjetoId.ShortName = "Saida";
						break;

					case (int)eDocumentObjectType.oCreditNotes:
						lObjetoId.ShortName = "Saida (Dev)";
						break;

					case (int)eDocumentObjectType.oDeliveryNotes:
						lObjetoId.ShortName = "Entrega";
						break;

					case (int)eDocumentObjectType.oReturns:
						lObjetoId.ShortName = "Entrega (Dev)";
						break;

					case (int)eDocumentObjectType.oOrders:
						lObjetoId.ShortName = "Pedido de Venda";
						break;

					case (int)eDocumentObjectType.oPurchaseInvoices:
						lObjetoId.ShortName = "Entrada";
						break;

					case (int)eDocumentObjectType.oPurchaseCreditNotes:
						lObjetoId.ShortName = "Entrada (Dev)";
						break;

					case (int)eDocumentObjectType.oPurchaseDeliveryNotes:
						lObjetoId.ShortName = "Recebimento";
						break;

					case (int)eDocumentObjectType.oPurchaseReturns:
						lObjetoId.ShortName = "Mercadoria (Dev)";
						break;

					case (int)eDocumentObjectType.oPurchaseOrders:
						lObjetoId.ShortName = "Pedido de Compra";
						break;
				}
				lObjetoId.Trans = DocumentObjectType.GetDocTransactionType(item.Key);
				// For a negated key that is not a named enum member, ToString gives its digits,
				// for example "-13".
				lObjetoId.InternalName = item.Key.ToString();
				lObjetoId.AddrType = item.Value;
				// Each built row is queued in InicialValues for the base adapter to load.
				InicialValues.Add(lObjetoId);
			}
		}

		public Int32 Code
		{
			get
			{
				return m_Code.GetInt32();
			}
			set
			{
				m_Code.Value = value;
			}
		}

		/// <summary>
		/// Reads Value.ToString() directly, unlike ShortName, so the field must hold a non-null
		/// value before it is read; the same holds for TableSuffixDev, Name and InternalName.
		/// </summary>
		public String TableSuffix
		{
			get
			{
				return m_TableSuffix.Value.ToString();
			}
			set
			{
				m_TableSuffix.Value = value;
			}
		}

		public String TableSuffixDev
		{
			get
			{
				return m_TableSuffixDev.Value.ToString();
			}
			set
			{
				m_TableSuffixDev.Value = value;
			}
		}

		public String Name
		{
			get
			{
				return m_Name.Value.ToString();
			}
			set
			{
				m_Name.Value = value;
			}
		}

		public String ShortName
		{
			get
			{
				return m_ShortName.GetString();
			}
			set
			{
				m_ShortName.Value = value;
			}
		}

		public String InternalName
		{
			get
			{
				return m_InternalName.Value.ToString();
			}
			set
			{
				m_InternalName.Value = value;
			}
		}

		/// <summary>
		/// Only a stored 0 reads as Purchase; any other number, including one other than 1, reads
		/// as Sales, and the setter writes 1 for every value other than Purchase.
		/// </summary>
		public eTransactionType Trans
		{
			get
			{
				if (m_Trans.GetInt32() == 0)
					return eTransactionType.Purchase;
				return eTransactionType.Sales;
			}
			set
			{
				m_Trans.Value = (value == eTransactionType.Purchase ? 0 : 1);
			}
		}

		public String AddrType
		{
			get
			{
				return m_AddrType.GetString();
			}
			set
			{
				m_AddrType.Value = value;
			}
		}

		/// <summary>
		/// Overwrites this instance's Code first, so the new Code stays set even when the lookup
		/// fails; the bool comes from the base GetByKey.
		/// </summary>
		public Boolean GetByKey(Int32 Code)
		{
			this.Code = Code;
			return this.GetByKey();
		}

		/// <summary>
		/// Loads the rows from GetData and wraps each one in an ObjectIdDfe through FillCollection.
		/// </summary>
		public List<ObjectIdDfe> GetAll()
		{
			return FillCollection<ObjectIdDfe>(this.GetData().Rows);
		}

		/// <summary>
		/// Groups every row by TableSuffix and keeps the first of each group; ordering a group by
		/// the key it was grouped on leaves it in its original order, so if two rows share "INV"
		/// the one GetAll returned first is kept.
		/// </summary>
		public List<ObjectIdDfe> GetDocTypes()
		{
			return DBInvOne.GetAll<ObjectIdDfe>()
				.GroupBy(c => c.TableSuffix)
				.Select(d => d.OrderBy(e => e.TableSuffix).First())
				.ToList();
		}

		/// <summary>
		/// Works like GetDocTypes, but rows whose Trans differs from the argument are dropped
		/// before grouping, so a suffix used only by the other transaction type does not appear.
		/// </summary>
		public List<ObjectIdDfe> GetDocTypesByTrans(eTransactionType eTransactionType)
		{
			return DBInvOne.GetAll<ObjectIdDfe>()
				.Where(x => x.Trans == eTransactionType)
				.GroupBy(c => c.TableSuffix)
				.Select(d => d.OrderBy(e => e.TableSuffix).First())
				.ToList();
		}

		/// <summary>
		/// Column names used to build the fields above.
		/// </summary>
		public struct FieldsName
		{
			public static readonly string Code = "Code";
			public static readonly string TableSuffix = "TableSuffix";
			public static readonly string TableSuffixDev = "TableSuffixDev";
			public static readonly string Name = "Name";
			public static readonly string ShortName = "ShortName";
			public static readonly string InternalName = "InternalName";
			public static readonly string Trans = "Trans";
			public static readonly string AddrType = "AddrType";
		}
	}
}
