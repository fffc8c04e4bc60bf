/*
 * Extension helpers for one-shot pipe exchanges. The two Serialize methods connect, write and
 * close on a background task, logging any failure instead of throwing, while Deserialize blocks on
 * the caller's thread until one object arrives.
 */
using ValleDex;
using BradeLia_PipeEntities.Entities;
using BradeLia_PipeEntities.Entities.Data;
using System;
using System.Threading.Tasks;

namespace ValleDex
{
	public static class PipeHelper
	{
		public static void Serialize<T>(this T message, string pipeName = "MainPipe") where T : InitialMessage
		{
			// The caller gets no signal of success, and Connect without a timeout waits until a
			// server is there.
			Task.Run(() =>
			{
				try
				{
					var client = new PipeClient<T>(pipeName);
					client.Connect();

					client.Serialize(message);

					client.Close();
				}
				catch (Exception ex)
				{
					BradeLia.Logging.Log.Instance.Error(ex);
				}
			});
		}

		public static void Serialize(this BatchDataMessage element, string pipeName = "MainPipe")
		{
			Task.Run(() =>
			{
				try
				{
					var client = new PipeClient<BatchDataMessage>(pipeName);
					client.Connect();

					client.Serialize(element);

					client.Close();
				}
				catch (Exception ex)
				{
					BradeLia.Logging.Log.Instance.Error(ex);
				}
			});
		}

		public static T Deserialize<T>(string pipeName = null) where T : class
		{
			// With no name given, the pipe name is the type name plus Pipe, so ResponseMessage
			// becomes ResponseMessagePipe.
			var pipe = new PipeClient<T>(pipeName ?? typeof(T).Name + "Pipe");

			pipe.Connect();
			T message = pipe.Deserialize();
			pipe.Close();

			return message;
		}
	}
}
