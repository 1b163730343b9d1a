/*
 * Keeps undo and redo history as snapshots of type T in two stacks. Callers push the state before
 * each change. Undo and Redo take the present state, store it on the opposite stack and return the
 * state to restore.
 */
using System;
using System.Collections.Generic;

namespace EVLAZA.HelperClasses
{
    public class UndoManager<T>
    {
        private readonly Stack<T> undoStack = new Stack<T>();
        private readonly Stack<T> redoStack = new Stack<T>();

        public void PushState(T state)
        {
            undoStack.Push(state);
            // A new change makes the redo history invalid, so it is dropped.
            redoStack.Clear();
        }

        public bool CanUndo => undoStack.Count > 0;
        public bool CanRedo => redoStack.Count > 0;

        /// <summary>
        /// Example: push A, then while at state B call Undo(B). It returns A and the redo stack
        /// holds B; Redo(A) then returns B and puts A back on the undo stack.
        /// </summary>
        public T Undo(T currentState)
        {
            if (!CanUndo)
                throw new InvalidOperationException("Nothing to undo.");

            redoStack.Push(currentState);
            return undoStack.Pop();
        }

        public T Redo(T currentState)
        {
            if (!CanRedo)
                throw new InvalidOperationException("Nothing to redo.");

            undoStack.Push(currentState);
            return redoStack.Pop();
        }

        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
        }
    }
}
