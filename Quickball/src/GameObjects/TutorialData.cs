/*
 * Holds one tutorial step: its message, input-hold and AI settings, a rectangle, a failure index
 * and message, and five callback delegates, all supplied through the constructor. Properties only
 * read these values back, except IsActive, which also has a setter, and the delegates, which are
 * public fields. The button list starts empty and grows through addCommand.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quickball.GameObjects
{
    public class TutorialData
    {
        public TutorialSetupDelegate SetupProc;
        public TutorialSuccessDelegate SuccessProc;
        public TutorialFailureDelegate FailureProc;
        public TutorialStartDelegate StartMethod;
        public TutorialCheckDelegate CheckMethod;

        string _strMessage;
        List<Buttons> _commandList;
        bool _bHoldInput;
        TutorialAIActive _aiActive;
        bool _isActive;
        Rectangle _rect;
        int _failureIndex;
        string _failureMsg;


        public TutorialData(string message,
            bool holdInput, TutorialAIActive aiActive,
            Rectangle rect,
            int failureIndex, string failureMessage,
            TutorialSetupDelegate setupProc,
            TutorialSuccessDelegate successProc,
            TutorialFailureDelegate failureProc,
            TutorialStartDelegate startMethod,
            TutorialCheckDelegate checkMethod)
        {
            _strMessage = message;

            _bHoldInput = holdInput;
            _aiActive = aiActive;
            _failureIndex = failureIndex;
            _failureMsg = failureMessage;
            _rect = rect;

            SetupProc = setupProc;
            SuccessProc = successProc;
            FailureProc = failureProc;
            StartMethod = startMethod;
            CheckMethod = checkMethod;


            // Every instance starts with an empty button list and inactive; addCommand fills the
            // list after construction.
            _commandList = new List<Buttons>();
            _isActive = false;

        }

        public string Message { get { return _strMessage; } }
        public string FailureMessage { get { return _failureMsg; } }
        public int FailureIndex { get { return _failureIndex; } }
        /// <summary>
        /// Returns the same list object that addCommand appends to, so callers that change it
        /// change this step's commands.
        /// </summary>
        public List<Buttons> Buttons { get { return _commandList; } }
 

        public bool HoldInput { get { return _bHoldInput; } }
        public TutorialAIActive AIActive { get { return _aiActive; } }
        /// <summary>
        /// The constructor leaves this false; only this setter changes it afterwards.
        /// </summary>
        public bool IsActive { get { return _isActive; } set { _isActive = value; } }
        public Rectangle Rect { get { return _rect; } }

        public void addCommand(Buttons button)
        {
            _commandList.Add(button);
        }

    }
}
