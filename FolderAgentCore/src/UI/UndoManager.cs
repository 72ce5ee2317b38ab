using System.Collections.Generic;
using FolderAgentCore.UI.UndoableActions;

namespace FolderAgentCore.UI
{
  /// <summary>
  /// Runs tree edits and keeps them for undo and redo. A new edit clears the redo stack.
  /// </summary>
  public class UndoManager
  {
    private readonly Stack<UndoableAction> _undoStack = new Stack<UndoableAction>();
    private readonly Stack<UndoableAction> _redoStack = new Stack<UndoableAction>();

    public void Do(UndoableAction action)
    {
      action.Do();
      _undoStack.Push(action);
      _redoStack.Clear();
    }

    public void Undo()
    {
      if (!CanUndo()) return;
      var action = _undoStack.Pop();
      action.Undo();
      _redoStack.Push(action);
    }

    public void ReDo()
    {
      if (!CanRedo()) return;
      var action = _redoStack.Pop();
      action.Do();
      _undoStack.Push(action);
    }

    public bool CanUndo()
    {
      return _undoStack.Count > 0;
    }

    public bool CanRedo()
    {
      return _redoStack.Count > 0;
    }
  }
}
