/*
 * Live store of drops: add, update and remove calls sit beside events of the same kind, and
 * streaming starts with InitStreaming and ends with StopStreaming. It also reports server
 * messages, account updates, in-progress uploads, and the results of creation and update checks
 * started for a given item.
 */
using BrariVo.Common.Model;
using ZalbeVo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IDataSource
	{
		event EventHandler<EventArgs<DropItem>> Added;

		event EventHandler<EventArgs<DropItem>> Updated;

		event EventHandler<EventArgs<DropItem>> FileChanged;

		event EventHandler<EventArgs<DropItem>> Removed;

		event EventHandler<EventArgs<ServerMessageItem>> ShowMessage;

		event EventHandler<EventArgs<List<DropItemInProgress>>> UploadInProgressRequested;

		event EventHandler<EventArgs<string>> AccountUpdated;

		void AddItem(DropItem item);

		void Remove(DropItem item);

		void UpdateItem(DropItem result);

		List<DropItemInProgress> GetItemsInProgress();

		Task InitStreaming();

		void StopStreaming();

		event EventHandler<EventArgs<BrariVoItem>> CreationCheck;

		event EventHandler<EventArgs<BrariVoItem>> UpdateCheck;

		void StartDropCreationCheck(BrariVoItem item);

		void StartDropUpdateCheck(BrariVoItem item);
	}
}
