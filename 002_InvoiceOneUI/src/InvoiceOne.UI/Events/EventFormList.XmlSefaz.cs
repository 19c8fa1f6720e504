using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.UI.Validadores;
using Nampula.DI;
using Nampula.UI.Controls;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events;

public partial class EventFormList : Nampula.UI.Form
{
	private void ViewXmlReturnSefaz(DataRow processDataRow)
	{
		long num = processDataRow[EventProcessHistNfe.FieldsName.Id].To<long>();
		EventProcessHistNfe eventProcessHistNfe = DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, num), new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.StatusId, 4)).FirstOrDefault();
		string text = ((eventProcessHistNfe != null) ? eventProcessHistNfe.XmlDeRetorno?.UnZipStr() : null);
		if (string.IsNullOrEmpty(text))
		{
			throw new Exception("XML não encontrado!");
		}
		string folderPathOrNull = GetFolderPathOrNull();
		if (folderPathOrNull != null)
		{
			ViewXml.ViewfileName(Path.Combine(folderPathOrNull, $"Ret{eventProcessHistNfe.BatchId}.xml"), text);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
