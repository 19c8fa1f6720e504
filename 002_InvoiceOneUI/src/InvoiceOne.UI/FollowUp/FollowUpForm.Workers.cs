/*
 * BackgroundWorker handlers for the follow-up form's long operations, plus the UF picker, column
 * caption translation and Dispose. Each DoWork casts e.Argument to its data type and hands it to
 * one service field. Each RunWorkerCompleted drops _formularioStatusDoProgresso, reloads the grid
 * with ClearList and FillNfes(0), then reports cancel, error or success. The print and web-client
 * DoWork handlers rethrow, so their errors reach e.Error. The other DoWork handlers show the error
 * themselves and end normally.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI.Processes;
using InvoiceOne.UI.Language;
using InvoiceOne.UI.Services;
using Nampula.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace InvoiceOne.UI.FollowUp;

public partial class FollowUpForm : Nampula.UI.Form
{
	/// <summary>
	/// All RunWorkerCompleted handlers in this file share this shape and differ only in their
	/// message texts.
	/// </summary>
	private void sendEmailWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		try
		{
			if (_formularioStatusDoProgresso != null)
			{
				_formularioStatusDoProgresso = null;
			}
			ClearList();
			FillNfes(0L);
			// This message is shown before e.Cancelled and e.Error are checked, so it appears on
			// cancel and on error too.
			ShowSucessfullMessage("Operação realizada com sucesso.");
			if (e.Cancelled)
			{
				MessageBox("O pedido de envio de e-mail foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (e.Error != null)
			{
				ShowMessageError(e.Error, false);
			}
			else
			{
				ShowSucessfullMessage("Processo de envio de e-mail foi finalizado");
			}
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	/// <summary>
	/// A failed cast leaves the argument null. Rethrowing makes the worker finish with e.Error set,
	/// so printPdfWorker_RunWorkerCompleted shows the error.
	/// </summary>
	private void printPdfWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		try
		{
			DadosDeImpressao aDadosParaImpressao = e.Argument as DadosDeImpressao;
			_controleDeImpressao.IniciarImpressao(aDadosParaImpressao);
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			throw;
		}
	}

	private void printPdfWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		try
		{
			if (_formularioStatusDoProgresso != null)
			{
				_formularioStatusDoProgresso = null;
			}
			ClearList();
			FillNfes(0L);
			ShowSucessfullMessage("Operação realizada com sucesso.");
			if (e.Cancelled)
			{
				MessageBox("O pedido de impressão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (e.Error != null)
			{
				ShowMessageError(e.Error, false);
			}
			else
			{
				ShowSucessfullMessage("Processo de envio de impressão foi finalizado");
			}
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	/// <summary>
	/// Errors are shown here and swallowed, so the completed handler sees e.Error as null and
	/// reports success.
	/// </summary>
	private void atualizarImprecaoWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		try
		{
			BatchesImpressao aBatches = e.Argument as BatchesImpressao;
			_controleDeExImpressao.IniciarAtualizacao(aBatches);
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	private void atualizarImprecaoWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		try
		{
			if (_formularioStatusDoProgresso != null)
			{
				_formularioStatusDoProgresso = null;
			}
			ClearList();
			FillNfes(0L);
			ShowSucessfullMessage("Operação realizada com sucesso.");
			if (e.Cancelled)
			{
				MessageBox("O Processo atualizar exigibilidade de impressão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (e.Error != null)
			{
				ShowMessageError(e.Error, false);
			}
			else
			{
				ShowSucessfullMessage("Processo atualizar exigibilidade de impressão foi finalizado");
			}
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	/// <summary>
	/// The dialog is disposed by the using declaration when the try block ends, and txtUF changes
	/// only when the user confirms with OK.
	/// </summary>
	private void cmdUf_Click(object sender, EventArgs e)
	{
		try
		{
			using SelecaoDeUfForm selecaoDeUfForm = new SelecaoDeUfForm();
			if (selecaoDeUfForm.ShowDialog(this) == DialogResult.OK)
			{
				txtUF.Text = selecaoDeUfForm.Ufs;
			}
		}
		catch (Exception exception)
		{
			ShowMessageError(exception, false);
		}
	}

	/// <summary>
	/// Like the reprint update worker, it swallows and shows its own errors, so completion never
	/// carries e.Error.
	/// </summary>
	private void consultarNfeApiWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		try
		{
			BatchesImpressao aBatches = e.Argument as BatchesImpressao;
			_servicoDeConsultaNfeViaApi.IniciarConsultaNfe(aBatches);
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	private void consultarNfeApiWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		try
		{
			if (_formularioStatusDoProgresso != null)
			{
				_formularioStatusDoProgresso = null;
			}
			ClearList();
			FillNfes(0L);
			ShowSucessfullMessage("Operação realizada com sucesso.");
			if (e.Cancelled)
			{
				MessageBox("O Processo de consulta NF-e foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (e.Error != null)
			{
				ShowMessageError(e.Error, false);
			}
			else
			{
				ShowSucessfullMessage("O Processo de consulta NF-e foi finalizado");
			}
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	private void enviarResumoPorEmailWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		try
		{
			InformacoesDoResumo aInformacoesResumo = e.Argument as InformacoesDoResumo;
			_controleDeResumoPorEmail.IniciarEnvioDoResumo(aInformacoesResumo);
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	private void enviarResumoPorEmailWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		try
		{
			if (_formularioStatusDoProgresso != null)
			{
				_formularioStatusDoProgresso = null;
			}
			ClearList();
			FillNfes(0L);
			ShowSucessfullMessage("Operação realizada com sucesso.");
			if (e.Cancelled)
			{
				MessageBox("O Processo do envio do resumo NF-e foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (e.Error != null)
			{
				ShowMessageError(e.Error, false);
			}
			else
			{
				ShowSucessfullMessage("O Processo do envio do resumo NF-e foi finalizado");
			}
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	/// <summary>
	/// Unlike the other workers, it passes only the Batches member of the argument to the service,
	/// and it rethrows so failures arrive in e.Error.
	/// </summary>
	private void sincronizarWebClientWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		try
		{
			BatchesImpressao batchesImpressao = e.Argument as BatchesImpressao;
			_servicoDeSincronizacaoWebClient.IniciarSincronizacaoWebClient(batchesImpressao.Batches);
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			throw;
		}
	}

	private void sincronizarWebClientWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		try
		{
			if (_formularioStatusDoProgresso != null)
			{
				_formularioStatusDoProgresso = null;
			}
			ClearList();
			FillNfes(0L);
			ShowSucessfullMessage("Operação realizada com sucesso.");
			if (e.Cancelled)
			{
				MessageBox("O Processo de sincronização webcliente foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (e.Error != null)
			{
				ShowMessageError(e.Error, false);
			}
			else
			{
				ShowSucessfullMessage("O Processo de sincronização webcliente foi finalizado");
			}
		}
		catch (Exception exception)
		{
			_formularioStatusDoProgresso = null;
			ShowMessageError(exception, false);
		}
	}

	/// <summary>
	/// Captions come from _t.T when it returns something other than the field name. An unchanged
	/// result counts as untranslated and falls back to a public static string field of
	/// Process.FieldsDescription with the same name, then to the field name itself. Example: for a
	/// column BatchId with no translation, the caption is the value of FieldsDescription.BatchId if
	/// that field exists, otherwise "BatchId".
	/// </summary>
	private void AplicarTraducaoColunas(GridView grid)
	{
		foreach (DevExpress.XtraGrid.Columns.GridColumn column in ((ColumnView)grid).Columns)
		{
			if (!string.IsNullOrEmpty(column.FieldName))
			{
				string aTexto = column.FieldName;
				string text = _t.T(aTexto);
				if (text == aTexto)
				{
					text = typeof(Process.FieldsDescription).GetField(aTexto)?.GetValue(null) as string;
					column.Caption = text ?? aTexto;
				}
				else
				{
					column.Caption = text;
				}
			}
		}
	}

	/// <summary>
	/// Releases the designer's components container, if one was created, before the base form
	/// disposes itself.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
