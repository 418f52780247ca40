/*
 * Wraps a server message for display with an IsVisible flag that starts true, so a new message is
 * shown until something sets it to false.
 */
using ZalbeVo;

namespace BrariVo.Common.Model
{
    public class ServerMessageItem : ModelBase<BrariVoMessage>
    {
        //
        // IsVisible property
        //
        private const string IsVisible_Property = "IsVisible";
		private bool _IsVisible;
		public bool IsVisible
		{
			get
			{
				return _IsVisible;
			}
			set
			{
				if(base.Set(IsVisible_Property, ref _IsVisible, value))
				{
					
				}
			}
		}

        public ServerMessageItem(BrariVoMessage message)
            : base(message)
        {
            IsVisible = true;
        }
    }
}
