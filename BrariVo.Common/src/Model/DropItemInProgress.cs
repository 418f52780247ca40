/*
 * Extends DropItem with upload state: a percentage Progress, the source FilePath, and a
 * CancelCommand tied to a CancellationTokenSource. The file-based constructor wires a
 * Progress<Int32> reporter so that each reported value is written into Progress, which notifies
 * bindings.
 */
using System;
using System.Threading;
using System.Windows.Input;
using ZalbeVo;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.Common.Model
{
    public class DropItemInProgress : DropItem
    {
        //
        // Progress Property
        //
        private const string Progress_Property = "Progress";
		private Int32 _Progress;
		public Int32 Progress
		{
			get
			{
				return _Progress;
			}
			set
			{
				if(base.Set(Progress_Property, ref _Progress, value))
				{
					
				}
			}
		}

		//
		// CancelCommand Property
		//
		private const string CancelCommand_Property = "CancelCommand";
		private ICommand _CancelCommand = null;
		public ICommand CancelCommand
		{
			get
			{
				return _CancelCommand;
			}
			set
			{
				if(base.Set(CancelCommand_Property, ref _CancelCommand, value))
				{
					
				}
			}
		}

        /// <summary>
        /// Every constructor ends up here, the file-based one through this(), so CancelCommand is
        /// set once construction finishes.
        /// </summary>
        private void CreateCommands()
        {
            CancelCommand = new RelayCommand(DoCancelCommand);
        }

        //
        // FilePath Property
        //
        private const string FilePath_Property = "FilePath";
        private string _FilePath;
        public string FilePath
        {
            get
            {
                return _FilePath;
            }
            set
            {
                if (base.Set(FilePath_Property, ref _FilePath, value))
                {

                }
            }
        }

        public DropItemInProgress()
        { 
            CreateCommands();
        }

        public DropItemInProgress(BrariVoItem item) : base(item)
        {
            CreateCommands();
        }

        public DropItemInProgress(string filePath,
                                  CancellationTokenSource cancelToken,
                                  Progress<Int32> uploadProcess)
                                  : this()
        { 
            // These setters raise change notices; uploadProcess must not be null, or the
            // subscription below throws.
            FilePath = filePath;
            CancelToken = cancelToken;
            UploadProgress = uploadProcess;
            // Progress<T> raises ProgressChanged through the SynchronizationContext captured when
            // it was created, so a reporter created on the UI thread makes this update run on that
            // thread.
            UploadProgress.ProgressChanged += (s, e) => { Progress = e; };
        }

        /// <summary>
        /// Set only by the file-based constructor or by a caller; as plain auto-properties, changes
        /// to them are not announced.
        /// </summary>
        public CancellationTokenSource CancelToken
        {
            get;
            set;
        }

        public Progress<Int32> UploadProgress
        {
            get;
            set;
        }

        /// <summary>
        /// This only signals the token; the upload must observe it. Items made from a BrariVoItem
        /// have no token, and for them this does nothing.
        /// </summary>
        private void DoCancelCommand()
        {
            if (CancelToken != null)
            {
                CancelToken.Cancel();
            }
        }
    }
}
