/*
 * Keeps a list of TimedMessage objects and draws each one on every drawMessages call. Messages put
 * on RemoveMessageList are taken out of the list and disposed after the draw loop ends, so that
 * loop never sees the list change while it iterates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.PopupMessage
{
    public class PopupMessageManager
    {
        /// <summary>
        /// Only the list's initial capacity; nothing here stops more messages from being added.
        /// </summary>
        public const int MAX_MESSAGES = 16;

        private List<TimedMessage> _messageList;
        public List<TimedMessage> MessageList
        {
            get { return _messageList; }
            set { _messageList = value; }
        }

        private List<TimedMessage> _removeList;
        public List<TimedMessage> RemoveMessageList
        {
            get { return _removeList; }
        }

        private Viewport _viewport;
        public Viewport Viewport
        {
            get { return _viewport; }
        }

        public PopupMessageManager( Viewport viewport )
        {
            _viewport = viewport;
            _messageList = new List<TimedMessage>( MAX_MESSAGES );
            _removeList = new List<TimedMessage>();
        }

        public void drawMessages()
        {
            // Loop thru current message list
            for ( int i = 0; i < _messageList.Count; i++ )
            {
                _messageList[ i ].Draw( null );
            }

            for ( int i = 0; i < _removeList.Count; i++ )
            {
                _messageList.Remove( _removeList[ i ] );
                _removeList[ i ].Dispose();
            }

            if ( _removeList.Count > 0 ) { _removeList.Clear(); }
        }

        public void clearAllMessages()
        {
            // Entries already waiting in _removeList are kept and disposed on the next
            // drawMessages call.
            _messageList.Clear();
        }
    }
}
