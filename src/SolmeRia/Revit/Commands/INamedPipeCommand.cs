/*
 * Sends the elements a subclass collects to a separate desktop app over named pipes, then shows
 * the app's summary in a message box. RunMethod starts the app if no process of that name is
 * running and gathers the elements on the calling thread. It then hands the pipe exchange to a
 * background task and returns Succeeded at once. That task must keep its order: an initial message
 * on MainPipe with the type name and count, then the entities on the pipe named in that message,
 * then a read from a response pipe named after the type.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using ValleDex;
using BradeLia_PipeEntities.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SolmeRia.Revit.Commands
{
	[Transaction(TransactionMode.Manual),
	 Regeneration(RegenerationOption.Manual)]
	public abstract class INamedPipeCommand<T> : IBIMProCommand where T : class
	{
		private const string WPF_APP_NAME = "BradeLia_DesktopApp.exe";
		private const string DESKTOP_APP_PATH = @"C:\ProgramData\FabPro\BradeLiaDesktopApp\Debug";

		private PipeClient<InitialMessage> mainPipeClient = new PipeClient<InitialMessage>("MainPipe");

		protected abstract ICollection<T> GetElements();

		private protected override Result RunMethod()
		{
			InitializeProcess();

			// Collected before Task.Run, so GetElements runs on the thread that called RunMethod
			// and only the collected list crosses into the background task.
			var elements = GetElements();

			// This runs in the background and nothing awaits it, so the command returns Succeeded
			// straight away. Any failure in the pipe exchange is reported in a message box, and any
			// message box shows later, off the Revit thread.
			Task.Run(async () =>
			{
				try
				{
					var pipeName = await SendInitialMessage(elements.Count);
					await SendEntities(elements, pipeName);
					await StartResponsePipe();
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(typeof(T).Name + " transfer failed\n" + ex.Message);
				}
			});

			return Result.Succeeded;
		}

		private async Task<string> SendInitialMessage(int entitiesCount)
		{
			var apiUrl = BradeLiaFabRestClient.Instance.CurrentApiUrl;
			var initialMessage = new InitialMessage(apiUrl, typeof(T).Name, entitiesCount);

			await mainPipeClient.ConnectAsync(default(CancellationToken));
			mainPipeClient.Serialize(initialMessage);

			return initialMessage.PipeName.ToString();
		}

		private async Task StartResponsePipe()
		{
			var responsePipe = new PipeClient<ResponseMessage>(typeof(T).Name + "ResponsePipe");

			await responsePipe.ConnectAsync(default(CancellationToken));

			// Blocks until the desktop app writes a ResponseMessage. TimeSpent is read as
			// milliseconds and shown as minutes, seconds and hundredths, so 83450 becomes
			// 01:23.45.
			var msg = responsePipe.Deserialize();

			System.Windows.Forms.MessageBox.Show(typeof(T).Name + " transfer is finished\n"
				+ $"Successfuly saved entities: {msg.SuccessedMessages}\n"
				+ $"Failed entities: {msg.FailedMessages}\n"
				+ $"Time spent: {TimeSpan.FromMilliseconds(msg.TimeSpent).ToString(@"mm\:ss\.ff")}");
		}

		private async Task SendEntities(ICollection<T> entities, string pipeName)
		{
			var entityPipeClient = new PipeClient<T>(pipeName);

			await entityPipeClient.ConnectAsync(default(CancellationToken));
			foreach (var entity in entities)
				entityPipeClient.Serialize(entity);
		}

		private static void InitializeProcess()
		{
			// Matches by file name without extension, so a running copy from any folder counts and
			// no second one is started.
			if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(WPF_APP_NAME)).Any())
				return;

			var desktopApp = new Process
			{
				StartInfo = { FileName = GetBradeLiaDesktopPath() }
			};

			desktopApp.Start();
		}

		private static string GetBradeLiaDesktopPath() =>
			Path.Combine(DESKTOP_APP_PATH, WPF_APP_NAME);
	}
}
