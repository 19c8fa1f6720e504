/*
 * Creates or edits an Econf event together with its payment lines (EventProcessEconfPag). The
 * constructor wires the company and batch pickers, binds the payment grid to a BindingList, ties
 * four text boxes to event fields through _binds, and locks key fields in edit mode. The batch
 * picker lists Process rows joined to their documents for every company, document type and the two
 * statuses in _statusEnum. Before each lookup it narrows that list to the company in txtCompanyId.
 * Picking a batch derives the next sequence number and batch id. OK saves the event, inserts new
 * payment lines and, in edit mode, updates saved lines and records history.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events;

public partial class EventoEconfForm : Form
{
	private readonly EventProcessService _eventService = new InvoiceOne.DI.Events.EventProcessService();

	private EventProcessNfe _eventProcess;

	private BindingList<EventProcessEconfPag> _eventProcessEconfPagList { get; set; }

	private BoFormMode _formMode { get; set; }

	/// <summary>
	/// Maps event field names to controls. FillControls copies entity values into the controls, and
	/// FillClass copies them back.
	/// </summary>
	private readonly Dictionary<string, System.Windows.Forms.Control> _binds = new Dictionary<string, System.Windows.Forms.Control>();

	/// <summary>
	/// These two statuses filter the documents offered by the batch picker. In edit mode they also
	/// lock adding and removing payment lines.
	/// </summary>
	private readonly global::InvoiceOne.DI.Processes.ProcessStatusEnum[] _statusEnum = new InvoiceOne.DI.Processes.ProcessStatusEnum[2]
	{
		InvoiceOne.DI.Processes.ProcessStatusEnum.Authorized,
		InvoiceOne.DI.Processes.ProcessStatusEnum.AuthorizedEvent
	};

	/// <summary>
	/// Columns made visible in the payment grid after formatting.
	/// </summary>
	private readonly List<string> _eventPagColumns = new List<string>
	{
		EventProcessEconfPag.FieldsName.BeneficiaryState,
		EventProcessEconfPag.FieldsName.PaymentDate,
		EventProcessEconfPag.FieldsName.PaymentDescription,
		EventProcessEconfPag.FieldsName.PaymentIndicator,
		EventProcessEconfPag.FieldsName.PaymentValue,
		EventProcessEconfPag.FieldsName.PaymentType,
		EventProcessEconfPag.FieldsName.StateProcessor,
		EventProcessEconfPag.FieldsName.CardOperatorCode,
		EventProcessEconfPag.FieldsName.TransactionAuthorizationNumber,
		EventProcessEconfPag.FieldsName.BeneficiaryCNPJ,
		EventProcessEconfPag.FieldsName.CNPJProcessor,
		EventProcessEconfPag.FieldsName.FinancialInstitutionCNPJ
	};

	/// <summary>
	/// A null listEconfPag becomes an empty BindingList, so the grid always has a source.
	/// _eventProcess is assigned before FormatChooses because FillControls reads it.
	/// </summary>
	public EventoEconfForm(EventProcessNfe pEventProcess, BoFormMode pFormMode, List<EventProcessEconfPag> listEconfPag = null)
	{
		_formMode = pFormMode;
		InitializeComponent();
		_eventProcess = pEventProcess;
		_eventProcessEconfPagList = new BindingList<EventProcessEconfPag>(listEconfPag ?? new List<EventProcessEconfPag>());
		FormatChooses();
		SetTextButton(cmdOk, _formMode);
	}

	/// <summary>
	/// BindControls must run before FillControls, because filling walks the _binds entries.
	/// </summary>
	private void FormatChooses()
	{
		FormatChooseCompany();
		FormatChooseBatch();
		FormatGrid();
		BindControls();
		FillControls();
		if (_formMode == BoFormMode.fm_EDIT_MODE)
		{
			DisableControls();
		}
	}

	/// <summary>
	/// Disables the company, batch, process batch and sequence boxes. When the event's status is
	/// one of _statusEnum, the add and remove payment buttons are disabled as well.
	/// </summary>
	private void DisableControls()
	{
		bool enabled = (txtNumSeqEvent.Enabled = (txtProcessBatchId.Enabled = (txtBatchId.Enabled = (txtCompanyId.Enabled = false))));
		if (_statusEnum.Contains(_eventProcess.StatusEnum))
		{
			enabled = (AdicionarParcelaBtn.Enabled = (RemoveParcelaBtn.Enabled = false));
		}
	}

	private void FillControls()
	{
		_binds.FillControls(_eventProcess);
	}

	private void BindControls()
	{
		_binds.Add(EventProcessNfe.FieldsName.CompanyId, txtCompanyId);
		_binds.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);
		_binds.Add(EventProcessNfe.FieldsName.NumSeqEvent, txtNumSeqEvent);
		_binds.Add(EventProcessNfe.FieldsName.ProcessBatchId, txtProcessBatchId);
	}

	/// <summary>
	/// Builds the payment grid from EventProcessEconfPag's columns. Three lookup editors show enum
	/// descriptions in place of codes. PaymentType and CardOperatorCode use the enum's integer as a
	/// string key, for example value 3 becomes "3", while PaymentIndicator keeps the plain integer.
	/// </summary>
	private void FormatGrid()
	{
		Nampula.DI.TableAdapterFieldCollection columnsEconf = GetColumnsEconf();
		EconfPagView.FormatGrid(columnsEconf);
		EconfPagView.SetVisible(_eventPagColumns, true);
		var dataSource = (from pt in Enum.GetValues(typeof(PaymentTypeEnum)).Cast<PaymentTypeEnum>()
			select new { Key = ((int)pt).ToString(), Value = pt.GetDescription() }).ToList();
		GridColumn gridColumn = EconfPagView.Columns[EventProcessEconfPag.FieldsName.PaymentType];
		RepositoryItemLookUpEdit columnEdit = new RepositoryItemLookUpEdit
		{
			DataSource = dataSource,
			ValueMember = "Key",
			DisplayMember = "Value"
		};
		gridColumn.ColumnEdit = columnEdit;
		var dataSource2 = (from pi in Enum.GetValues(typeof(PaymentIndicatorEnum)).Cast<PaymentIndicatorEnum>()
			select new { Key = (int)pi, Value = pi.GetDescription() }).ToList();
		GridColumn gridColumn2 = EconfPagView.Columns[EventProcessEconfPag.FieldsName.PaymentIndicator];
		RepositoryItemLookUpEdit columnEdit2 = new RepositoryItemLookUpEdit
		{
			DataSource = dataSource2,
			ValueMember = "Key",
			DisplayMember = "Value"
		};
		gridColumn2.ColumnEdit = columnEdit2;
		var dataSource3 = (from bd in Enum.GetValues(typeof(BandeiraCartaoEnum)).Cast<BandeiraCartaoEnum>()
			select new { Key = ((int)bd).ToString(), Value = bd.GetDescription() }).ToList();
		GridColumn gridColumn3 = EconfPagView.Columns[EventProcessEconfPag.FieldsName.CardOperatorCode];
		RepositoryItemLookUpEdit columnEdit3 = new RepositoryItemLookUpEdit
		{
			DataSource = dataSource3,
			ValueMember = "Key",
			DisplayMember = "Value"
		};
		gridColumn3.ColumnEdit = columnEdit3;
		// The grid is bound to _eventProcessEconfPagList, so adding to or removing from this list
		// changes the grid rows.
		EconfPagGrid.DataSource = _eventProcessEconfPagList;
		EconfPagView.BestFitColumns();
		EconfPagGrid.RefreshDataSource();
	}

	private Nampula.DI.TableAdapterFieldCollection GetColumnsEconf()
	{
		return DBInvOne.CreateObject<EventProcessEconfPag>().Collumns;
	}

	/// <summary>
	/// Runs before each batch lookup. An empty or zero company id throws, and ChooseBeforeGetRecord
	/// then cancels the lookup. The sub-queries are replaced with one per document type and status
	/// for the chosen company. For example, 3 document types and 2 statuses give 6 queries.
	/// </summary>
	private void FiltrarPorEntidade(object sender)
	{
		List<SettingCompany> all = DBInvOne.GetAll<SettingCompany>();
		List<DocObjType> all2 = DBInvOne.GetAll<DocObjType>();
		ChooseFromListHelper chooseFromListHelper = sender as ChooseFromListHelper;
		int companyId = ((object)txtCompanyId.EditValue).To<int>();
		if (companyId == 0)
		{
			throw new Exception("Selecione uma empresa");
		}
		SettingCompany pCompany = all.FirstOrDefault((SettingCompany c) => c.CompanyId == companyId);
		chooseFromListHelper.Query.InternalQuery = new List<Nampula.DI.TableQuery>();
		foreach (DocObjType item in all2)
		{
			global::InvoiceOne.DI.Processes.ProcessStatusEnum[] statusEnum = _statusEnum;
			foreach (global::InvoiceOne.DI.Processes.ProcessStatusEnum pStatus in statusEnum)
			{
				chooseFromListHelper.Query.InternalQuery.Add(GetDocQuery(pCompany, item, pStatus));
			}
		}
	}

	/// <summary>
	/// The initial query, aliased T_AL, holds one sub-query per company, document type and status
	/// until FiltrarPorEntidade narrows it. The picker writes BatchId into txtProcessBatchId and
	/// Serial into txtSerial.
	/// </summary>
	private void FormatChooseBatch()
	{
		Nampula.DI.TableQuery tableQuery = new Nampula.DI.TableQuery();
		List<DocObjType> all = DBInvOne.GetAll<DocObjType>();
		List<SettingCompany> all2 = DBInvOne.GetAll<SettingCompany>();
		tableQuery.Alias = "T_AL";
		tableQuery.Fields.AddRange(GetCollumns(tableQuery.Alias, tableQuery.Alias));
		foreach (SettingCompany pCompany in all2)
		{
			foreach (DocObjType item in all)
			{
				global::InvoiceOne.DI.Processes.ProcessStatusEnum[] statusEnum = _statusEnum;
				foreach (global::InvoiceOne.DI.Processes.ProcessStatusEnum pStatus in statusEnum)
				{
					tableQuery.InternalQuery.Add(GetDocQuery(pCompany, item, pStatus));
				}
			}
		}
		ChooseFromListHelper chooseFromListHelper = new ChooseFromListHelper(txtProcessBatchId, txtSerial, tableQuery, EventProcessNfe.FieldsName.BatchId, Nampula.DI.B1.Documents.Document.FieldsName.Serial, "Notas Fiscais Autorizadas");
		chooseFromListHelper.BeforeTryGetRecord += ChooseBeforeGetRecord;
		chooseFromListHelper.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
	}

	/// <summary>
	/// Any error in filtering is shown and sets e.Cancel, so the lookup does not open.
	/// </summary>
	private void ChooseBeforeGetRecord(object sender, ChooseFromListEventArgs e)
	{
		try
		{
			FiltrarPorEntidade(sender);
		}
		catch (Exception pEx)
		{
			ShowMessageError(pEx, pCloseAppOnError: false);
			e.Cancel = true;
		}
	}

	/// <summary>
	/// Selects from Process as T0, left-joined to the document as T1 for the company's database and
	/// document type, matching DocEntry and ObjType to DocType. Because the join is left, Process
	/// rows without a matching document still appear. A status of 0 adds no status filter, while
	/// the company filter is always applied.
	/// </summary>
	private Nampula.DI.TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, global::InvoiceOne.DI.Processes.ProcessStatusEnum pStatus, int companyId = 0)
	{
		Nampula.DI.B1.Documents.Document obj = new Nampula.DI.B1.Documents.Document(pCompany.CompanyDb, pObjTpe.IdEnum);
		global::InvoiceOne.DI.Processes.Process pTableAdapter = DBInvOne.CreateObject<global::InvoiceOne.DI.Processes.Process>();
		Nampula.DI.TableQuery tableQuery = new Nampula.DI.TableQuery(pTableAdapter, pIncludeAllMyColumns: false, "T0")
		{
			Fields = GetCollumns("T0", "T1")
		};
		List<Join> joins = tableQuery.Joins;
		Nampula.DI.TableQuery pTableQuery = new Nampula.DI.TableQuery(obj, pIncludeAllMyColumns: false, "T1");
		WhereCollection pWheres = new WhereCollection();
		pWheres.Add(new QueryParam(obj.Collumns[Nampula.DI.B1.Documents.Document.FieldsName.DocEntry])
		{
			Value1Column = new QueryParam(pTableAdapter.Collumns[global::InvoiceOne.DI.Processes.Process.FieldsName.DocEntry])
		});
		pWheres.Add(new QueryParam(obj.Collumns[Nampula.DI.B1.Documents.Document.FieldsName.ObjType])
		{
			Value1Column = new QueryParam(pTableAdapter.Collumns[global::InvoiceOne.DI.Processes.Process.FieldsName.DocType])
		});
		joins.Add(new Join(pTableQuery, pWheres));
		tableQuery.Joins.Last().RelationShip = eJoinRelationShip.eLeftJoin;
		if ((int)pStatus != 0)
		{
			tableQuery.Where.Add(new QueryParam(pTableAdapter.Collumns[global::InvoiceOne.DI.Processes.Process.FieldsName.StatusId], ((object)pStatus).To<int>()));
		}
		tableQuery.Where.Add(new QueryParam(pTableAdapter.Collumns[global::InvoiceOne.DI.Processes.Process.FieldsName.CompanyId], pCompany.CompanyId));
		return tableQuery;
	}

	/// <summary>
	/// Takes six columns from the Process alias and five from the document alias. FormatChooseBatch
	/// passes T_AL for both aliases, and GetDocQuery passes T0 and T1.
	/// </summary>
	private Nampula.DI.TableAdapterFieldCollection GetCollumns(string pAliasProces, string pAliasDocument)
	{
		Nampula.DI.TableQuery tableQuery = new Nampula.DI.TableQuery(new global::InvoiceOne.DI.Processes.Process(), pIncludeAllMyColumns: true, pAliasProces);
		Nampula.DI.TableQuery tableQuery2 = new Nampula.DI.TableQuery(new Nampula.DI.B1.Documents.Document(), pIncludeAllMyColumns: true, pAliasDocument);
		Nampula.DI.TableAdapterFieldCollection tableAdapterFieldCollection = new Nampula.DI.TableAdapterFieldCollection();
		tableAdapterFieldCollection.Add(tableQuery.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.BatchId]);
		tableAdapterFieldCollection.Add(tableQuery.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.StatusId]);
		tableAdapterFieldCollection.Add(tableQuery.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.CompanyId]);
		tableAdapterFieldCollection.Add(tableQuery.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.DocType]);
		tableAdapterFieldCollection.Add(tableQuery.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.KeyNfe]);
		tableAdapterFieldCollection.Add(tableQuery.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.CreateDate]);
		tableAdapterFieldCollection.Add(tableQuery2.Fields[global::InvoiceOne.DI.Processes.Process.FieldsName.DocEntry]);
		tableAdapterFieldCollection.Add(tableQuery2.Fields[Nampula.DI.B1.Documents.Document.FieldsName.Serial]);
		tableAdapterFieldCollection.Add(tableQuery2.Fields[Nampula.DI.B1.Documents.Document.FieldsName.DocDate]);
		tableAdapterFieldCollection.Add(tableQuery2.Fields[Nampula.DI.B1.Documents.Document.FieldsName.CardCode]);
		tableAdapterFieldCollection.Add(tableQuery2.Fields[Nampula.DI.B1.Documents.Document.FieldsName.CardName]);
		return tableAdapterFieldCollection;
	}

	/// <summary>
	/// Reads the picked record's BatchId and Serial, then derives the sequence number and batch id
	/// from that BatchId.
	/// </summary>
	private void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
	{
		try
		{
			long key = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();
			txtSerial.EditValue = e.Record[Nampula.DI.B1.Documents.Document.FieldsName.Serial].To<int>();
			SetProcessBatch(key);
		}
		catch (Exception pEx)
		{
			ShowMessageError(pEx, pCloseAppOnError: false);
		}
	}

	/// <summary>
	/// Copies the picked company id into txtCompanyId, which FiltrarPorEntidade later reads.
	/// </summary>
	private void ChooseCompany_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
	{
		try
		{
			int value = e.Record[global::InvoiceOne.DI.Processes.Process.FieldsName.CompanyId].To<int>();
			txtCompanyId.EditValue = value;
		}
		catch (Exception pEx)
		{
			ShowMessageError(pEx, pCloseAppOnError: false);
		}
	}

	/// <summary>
	/// Recomputes when the process batch box is empty or the event is still a new record. The
	/// non-short-circuit | evaluates both tests. The next sequence number for Econf goes into
	/// txtNumSeqEvent, and the batch id is built from that value and pProcessBatchId.
	/// </summary>
	private void SetProcessBatch(long pProcessBatchId)
	{
		if (string.IsNullOrEmpty(txtProcessBatchId.Text) | (((TableAdapter)_eventProcess).StateRecord == eState.eAdd))
		{
			int nextNumSeq = _eventProcess.GetNextNumSeq(pProcessBatchId, (int)InvoiceOne.DI.Events.EventTypeEnum.Econf);
			txtNumSeqEvent.EditValue = nextNumSeq;
			txtBatchId.EditValue = _eventProcess.GetBatchId(((object)txtNumSeqEvent.EditValue).To<int>(), pProcessBatchId);
		}
	}

	/// <summary>
	/// The company picker fills txtCompanyId and txtCompanyName from SettingCompany.
	/// </summary>
	private void FormatChooseCompany()
	{
		Nampula.DI.TableQuery pQuery = new Nampula.DI.TableQuery((TableAdapter)DBInvOne.CreateObject<SettingCompany>(), pIncludeAllMyColumns: false);
		new ChooseFromListHelper(txtCompanyId, txtCompanyName, pQuery, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas").AfterTryGetRecord += ChooseCompany_AfterTryGetReacord;
	}

	private void cmdCancel_Click(object sender, EventArgs e)
	{
		try
		{
			Close();
		}
		catch (Exception pEx)
		{
			ShowMessageError(pEx, pCloseAppOnError: false);
		}
	}

	/// <summary>
	/// FillClass runs first so the event carries the control values. In edit mode, lines with a
	/// nonzero Id are updated one by one and lines with Id 0 are added as new. The event is then
	/// updated and a history entry recorded. Any other mode throws. The form closes only after a
	/// successful save.
	/// </summary>
	private void cmdOk_Click(object sender, EventArgs e)
	{
		try
		{
			FillClass();
			switch (_formMode)
			{
			case BoFormMode.fm_ADD_MODE:
				_eventService.AddEventEconf(_eventProcess, _eventProcessEconfPagList.ToList());
				break;
			case BoFormMode.fm_EDIT_MODE:
				_eventProcessEconfPagList.Where((EventProcessEconfPag x) => x.Id != 0).ToList().ForEach(delegate(EventProcessEconfPag x)
				{
					((TableAdapter)x).Update();
				});
				_eventService.AddEventEconf(_eventProcess, _eventProcessEconfPagList.Where((EventProcessEconfPag x) => x.Id == 0).ToList());
				((TableAdapter)_eventProcess).Update();
				_eventService.AddHistoric(_eventProcess);
				break;
			default:
				throw new Exception("A Modalidade do Formulário é inválida.");
			}
			ShowSucessfullMessage("Operação realizada com sucesso.");
			Close();
		}
		catch (Exception pEx)
		{
			ShowMessageError(pEx, pCloseAppOnError: false);
		}
	}

	/// <summary>
	/// Copies the bound controls into the event and always sets its type to Econf.
	/// </summary>
	public void FillClass()
	{
		_binds.FillClass(_eventProcess);
		_eventProcess.EventTypeEnum = InvoiceOne.DI.Events.EventTypeEnum.Econf;
	}

	/// <summary>
	/// Uses the text of txtProcessBatchId as the Process key. The absolute value of its DocType
	/// becomes the linked object type, for example -13 becomes 13.
	/// </summary>
	private void lnkDocEntry_Click(object sender, EventArgs e)
	{
		try
		{
			string text = txtProcessBatchId.Text;
			if (string.IsNullOrEmpty(text))
			{
				throw new Exception("Documento não selecionado");
			}
			global::InvoiceOne.DI.Processes.Process obj = DBInvOne.GetByKey<global::InvoiceOne.DI.Processes.Process>(text) ?? throw new Exception("Documento não encontrado na tabela Process");
			LinkedButtonEventArgs linkedButtonEventArgs = new LinkedButtonEventArgs
			{
				LinkedObjectType = (BoLinkedObject)Math.Abs(obj.DocType),
				Values = new List<object> { obj.DocEntry }
			};
			global::Nampula.UI.Application.GetInstance().PeformLinkedButton(this, linkedButtonEventArgs);
		}
		catch (Exception pEx)
		{
			ShowMessageError(pEx, pCloseAppOnError: false);
		}
	}

	/// <summary>
	/// Refreshes the event from the controls, then opens the line editor with the same BindingList
	/// the grid is bound to.
	/// </summary>
	private void AdicionarParcelaBtn_Click(object sender, EventArgs e)
	{
		FillClass();
		EconfPagForm econfPagForm = new EconfPagForm(_eventProcess, BoFormMode.fm_ADD_MODE, _eventProcessEconfPagList);
		econfPagForm.Show();
	}

	/// <summary>
	/// Opens the first selected payment line in edit mode. With nothing selected it shows an error
	/// and returns.
	/// </summary>
	private void editarEconfBtn_Click(object sender, EventArgs e)
	{
		FillClass();
		EventProcessEconfPag econfPagSelected = EconfPagView.GetRowsSelected<EventProcessEconfPag>().FirstOrDefault();
		if (econfPagSelected == null)
		{
			ShowMessageError(new Exception("Selecione uma linha para editar"), pCloseAppOnError: false);
			return;
		}
		EconfPagForm econfPagForm = new EconfPagForm(_eventProcess, BoFormMode.fm_EDIT_MODE, _eventProcessEconfPagList, econfPagSelected);
		econfPagForm.Show();
		EconfPagGrid.RefreshDataSource();
	}

	/// <summary>
	/// Saved lines, those with a nonzero Id, are taken out of the list and deleted through Remove.
	/// Unsaved lines are dropped by rebuilding the list with Except. The grid is then rebound,
	/// because a new BindingList object replaces the old one.
	/// </summary>
	private void RemoveParcelaBtn_Click(object sender, EventArgs e)
	{
		List<EventProcessEconfPag> rowsSelected = EconfPagView.GetRowsSelected<EventProcessEconfPag>();
		if (rowsSelected.Count == 0)
		{
			ShowMessageError(new Exception("Selecione uma linha para remover"), pCloseAppOnError: false);
			return;
		}
		rowsSelected.Where((EventProcessEconfPag x) => x.Id != 0).ToList().ForEach(delegate(EventProcessEconfPag x)
		{
			_eventProcessEconfPagList.Remove(x);
			((TableAdapter)x).Remove();
		});
		List<EventProcessEconfPag> source = rowsSelected.Where((EventProcessEconfPag x) => x.Id == 0).ToList();
		_eventProcessEconfPagList = new BindingList<EventProcessEconfPag>(_eventProcessEconfPagList.Except(source).ToList());
		EconfPagGrid.DataSource = _eventProcessEconfPagList;
		EconfPagGrid.RefreshDataSource();
	}
}
