/*
 * Finds the stored SEFAZ return XML for the event in a grid row and opens it as a file in a folder
 * the user picks. It also releases the form's designer components when the form is disposed.
 */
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
		long eventId = processDataRow[EventProcessHistNfe.FieldsName.Id].To<long>();
		EventProcessHistNfe eventProcessHistNfe = DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, eventId), new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.StatusId, 4)).FirstOrDefault();
		// The stored return XML is compressed and UnZipStr expands it. A missing history row and a
		// missing XML both end as null, which becomes the "not found" exception.
		string xmlDeRetorno = ((eventProcessHistNfe != null) ? eventProcessHistNfe.XmlDeRetorno?.UnZipStr() : null);
		if (string.IsNullOrEmpty(xmlDeRetorno))
		{
			throw new Exception("XML não encontrado!");
		}
		string folderPathOrNull = GetFolderPathOrNull();
		if (folderPathOrNull != null)
		{
			// The file is named from the batch id, so batch 123 gives Ret123.xml. When no folder
			// comes back, nothing is opened.
			ViewXml.ViewfileName(Path.Combine(folderPathOrNull, $"Ret{eventProcessHistNfe.BatchId}.xml"), xmlDeRetorno);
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
