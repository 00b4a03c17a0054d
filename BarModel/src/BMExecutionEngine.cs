using System;
using System.Collections.Generic;
using System.Threading;
using BarModel.Bml.Ast;

namespace BarModel
{
    // drives the execution of a BML script: parsing,
    // running, stepping and animating its statements,
    // and collecting the errors.
    public class BMExecutionEngine
    {
        // constants
        private const int INITIAL_STEP = -1;

        private BMModelBuilder m_modelBuilder = new BMModelBuilder();

        /// <summary>
        /// INITIAL_STEP (-1) means no statement has been built yet; otherwise it holds the index of
        /// the last statement built.
        /// </summary>
        private int m_currentLine = INITIAL_STEP;
        private bool m_playing;
        // Counts the animations started, so the steps posted by an earlier one stop.
        private int m_animation;

        public event ModelChangedEventHandler ModelChanged;

        public bool Initialize(string source)
        {
            // Throws on null source; whitespace alone counts as empty and clears the script.
            source = source.Trim();

            // source is the BML to be executed.

            if(!string.IsNullOrEmpty(source))
            {
                // A new script is stepped from its first statement.
                m_currentLine = INITIAL_STEP;
                bool result = m_modelBuilder.Parse(source);

                // at this point, we have the model node

                return result;
            }
            else
            {
                Reset();
                // With no model node, Statements is empty, so CanStep and CanStepBack return
                // false.
                m_modelBuilder.ModelNode = null;
                return true;
            }
            
        }

        public void Reset()
        {
      
            m_modelBuilder.Reset();
            m_currentLine = INITIAL_STEP;
            m_playing = false;
        }

        // this is what you need to produce the bar model and render it.
        public BMModel Model { get { return m_modelBuilder.Model; } }


        // the AST of the parsed script.
        public BarModel.Bml.Ast.ModelNode ModelNode { get { return m_modelBuilder.ModelNode; } }


        // if there are any syntax or semantic errors, you'll want to notify the user.
        public List<Exception> Errors { get { return m_modelBuilder.Errors; } }

        public string[] Lines { get { return m_modelBuilder.Lines; } }
        public int CurrentLine { get { return m_currentLine; } }

        public bool IsPlaying { get { return m_playing; } }

        /// <summary>
        /// Builds up the entire model.
        /// </summary>
        public void Run()
        {
            // Starts from an empty model, so a Run after stepping or running builds each statement
            // once and leaves m_currentLine on the last one.
            Reset();
            foreach (StatementNode s in m_modelBuilder.Statements)
            {
                if (s == null)
                    break;
                m_modelBuilder.BuildStatement(s);
                m_currentLine++;
            }

            // update the sizes
            Model.CalculateSize();

            // notify the UI if necessary
            if (ModelChanged != null)
                ModelChanged(this, EventArgs.Empty);

        }

        public bool CanStep()
        {
            // True while a statement after m_currentLine exists; from INITIAL_STEP this means at
            // least one statement.
            return m_modelBuilder.Statements.Count > 0 && m_currentLine + 1 < m_modelBuilder.Statements.Count;
        }

        public void Step()
        {
            if (!CanStep())
            {
                return;
            }

            // The first step clears the whole model; later steps only reset the variables, so
            // statements build on each other.
            if (m_currentLine == INITIAL_STEP)
            {
                // starting over, reset the model
                Model.Clear();
            }
            else
            {
                // reset the variables before the next statement
                Model.ResetVariables();
            }

            // we're preparing to "build" the next statement in the
            // AST.
            StatementNode s = m_modelBuilder.Statements[++m_currentLine];
            m_modelBuilder.BuildStatement(s);

            // update the sizes
            Model.CalculateSize();

            // notify the UI if necessary
            if (ModelChanged != null)
                ModelChanged(this, EventArgs.Empty);

        }

        public bool CanStepBack()
        {
            // False on the first statement too (index 0), so stepping back never goes back to the
            // empty state.
            return m_modelBuilder.Statements.Count > 0 && m_currentLine > 0;
        }

        public void StepBack()
        {
            if (!CanStepBack())
            {
                return;
            }

            int oldLine = m_currentLine;
            // Steps back by rebuilding statements 0..oldLine-1 from scratch, since statements
            // cannot be undone one at a time.
            Reset();
            for (int i = 0; i < oldLine; i++)
            {
                StatementNode s = m_modelBuilder.Statements[i];
                if (s == null)
                    break;
                m_modelBuilder.BuildStatement(s);
            }

            Model.CalculateSize();
            // Set after the rebuild because Reset moved it back to INITIAL_STEP.
            m_currentLine = oldLine - 1;
            if (ModelChanged != null)
                ModelChanged(this, EventArgs.Empty);

        }

        public void StartAnimation(double interval)
        {
            Reset();

            m_playing = true;
            
            if (CanStep())
            {
                // The first step runs after half the interval; later steps wait a full interval.
                TimeSpan duration = TimeSpan.FromSeconds(interval / 2);
                int animation = ++m_animation;
                Action step = () => PlayOneStep(interval, animation);
                Post(duration, step);
            }
        }

        public void PauseAnimation()
        {
            m_playing = false;
        }

        public void StopAnimation()
        {
            Reset();
            // Goes back to just the first statement built, not to an empty model.
            Step();
        }
      
        private void PlayOneStep(double interval, int animation)
        {
            // A paused animation ends here; any timer already posted just returns, and a new
            // StartAnimation starts again from the beginning, so a step of an earlier one returns too.
            if (!m_playing || animation != m_animation)
                return;

            Step();
            if (CanStep())
            {
                // if we shifted a box, wait a bit longer to let it
                // animate, otherwise just move on.
                double d = interval;
                if (Model.ShiftedBox != null)
                    d += interval;

                TimeSpan duration = TimeSpan.FromSeconds(d);
                Action step = () => PlayOneStep(interval, animation);
                Post(duration, step);
            }
            else
            {
                m_playing = false;
            }

        }

        /// <summary>
        /// Runs the action once after the delay on the context current at this call. A null context
        /// (none on the calling thread) throws when the timer fires.
        /// </summary>
        public static void Post(TimeSpan delay, Action action)
        {
            Timer timer = null;
            SynchronizationContext context = SynchronizationContext.Current;
            // An infinite period makes the timer fire once; the local keeps it from being collected
            // before it runs.
            timer = new Timer(_ =>
            {
                timer.Dispose();
                context.Post(__ => action(), null);
            }, null, delay, Timeout.InfiniteTimeSpan);
        }
    }
}
