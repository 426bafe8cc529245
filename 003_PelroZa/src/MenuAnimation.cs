using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PelroZa
{
    /// <summary>
    /// The options for a transition.
    /// </summary>
    public struct Transition
    {
        /// <summary>
        /// The end time of the transition.
        /// </summary>
        public float TransitionTime;

        /// <summary>
        /// The target position of the transition.
        /// </summary>
        public Vector2 TargetPosition;

        /// <summary>
        /// The target alpha value of the transition.
        /// </summary>
        public float TargetAlpha;

        /// <summary>
        /// The interpolation type of the transition.
        /// </summary>
        public Interpolation InterpolationMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="Transition"/> struct.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="position">The position.</param>
        /// <param name="alpha">The alpha.</param>
        /// <param name="interpolationMode">The interpolation mode.</param>
        public Transition(float time, Vector2 position, float alpha, Interpolation interpolationMode)
        {
            this.TransitionTime = time;
            this.TargetPosition = position;
            this.TargetAlpha = alpha;
            this.InterpolationMode = interpolationMode;
        }
    }

    /// <summary>
    /// Menu sprite animation read from XML: a start state and a list of Tweens with absolute end
    /// times.
    /// </summary>
    class MenuAnimation
    {
        // Current Frame displayed
        int Frames;
        int CurrentFrame;

        /// <summary>
        /// A list of transitions representing the entire animation.
        /// </summary>
        List<Transition> Transitions = new List<Transition>();

        /// <summary>
        /// The sprite drawn for this animation.
        /// </summary>
        Sprite Image;

        /// <summary>
        /// The finale state when transitions are done.
        /// </summary>
        Transition FinalState;

        /// <summary>
        /// Keeps track of total animation time.
        /// </summary>
        float Time;

        /// <summary>
        /// The current transition target position.
        /// </summary>
        Vector2 TargetPosition;

        /// <summary>
        /// The current start position.
        /// </summary>
        Vector2 StartPosition;

        /// <summary>
        /// The current transition target alpha.
        /// </summary>
        float TargetAlpha;

        /// <summary>
        /// The current start alpha.
        /// </summary>
        float StartAlpha;

        /// <summary>
        /// The current transition length.
        /// </summary>
        float TransitionTime;

        /// <summary>
        /// The current interpolation value of a transition.
        /// </summary>
        float InterpolationValue;

        /// <summary>
        /// Current interpolation mode.
        /// </summary>
        Interpolation InterpolationMode;

        /// <summary>
        /// Is the animation done or not.
        /// </summary>
        bool Done;

        /// <summary>
        /// Is the animation supposed to run or not.
        /// </summary>
        bool Paused;

        /// <summary>
        /// The source of the animation.
        /// </summary>
        XmlElement Source;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuAnimation"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public MenuAnimation(XmlElement data)
        {
            this.Source = data;
            this.ParseFile(this.Source);
            // Start values are applied before the final state is worked out, so the first frame
            // draws at the start pose.
            this.Image.Position = this.StartPosition;
            this.Image.mColor = new Color(1.0f, 1.0f, 1.0f, StartAlpha);
            this.FinalState = this.CalculateFinalState();
        }

        /// <summary>
        /// Updates this animation.
        /// </summary>
        public void Update()
        {
            if (!Done && !Paused)
            {
                Time += Engine.mDt;

                float alpha = 0.0f;

                if (InterpolationMode == Interpolation.Linear)
                {
                    // InterpolationValue can pass 1 before the time check switches transitions;
                    // Lerp extrapolates past the target while SmoothStep clamps.
                    Image.Position = Vector2.Lerp(StartPosition, TargetPosition, InterpolationValue);
                    alpha = MathHelper.Lerp(StartAlpha, TargetAlpha, InterpolationValue);
                }
                else if (InterpolationMode == Interpolation.Cubic)
                {
                    Image.Position = Vector2.SmoothStep(StartPosition, TargetPosition, InterpolationValue);
                    alpha = MathHelper.SmoothStep(StartAlpha, TargetAlpha, InterpolationValue);
                }

                Image.mColor = new Color(1.0f, 1.0f, 1.0f, alpha);

                // Progress per frame is dt divided by the transition length; a 0.5 s transition
                // gains 2 * dt each frame.
                InterpolationValue += ((1 / TransitionTime) * Engine.mDt);

                // Transition times are absolute from animation start, not durations.
                if (Time >= Transitions[CurrentFrame].TransitionTime)
                {
                    InterpolationValue = 0;
                    // The next transition starts from this target, not from the drawn pose.
                    StartPosition = Transitions[CurrentFrame].TargetPosition;
                    StartAlpha = Transitions[CurrentFrame].TargetAlpha;

                    if (CurrentFrame < Frames - 1)
                    {
                        CurrentFrame++;
                        this.ReadCurrent();
                        // A Tween with Time 0 pauses the animation; the sprite snaps to its target
                        // until Play is called.
                        if (Paused)
                        {
                            Image.Position = Transitions[CurrentFrame].TargetPosition;
                            Image.mColor = new Color(1.0f, 1.0f, 1.0f, Transitions[CurrentFrame].TargetAlpha);
                        }
                    }
                    else
                    {
                        Done = true;
                        // Snaps to the exact final state so no overshoot remains.
                        Image.mColor = new Color(1.0f, 1.0f, 1.0f, FinalState.TargetAlpha);
                        Image.Position = FinalState.TargetPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Draws this animation.
        /// </summary>
        public void Draw()
        {
            this.Image.Draw();
        }

        /// <summary>
        /// Gets a value indicating whether this animation is done.
        /// </summary>
        /// <value><c>true</c> if this animation is done; otherwise, <c>false</c>.</value>
        public bool IsDone
        {
            get
            {
                return this.Done;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this animation is Paused.
        /// </summary>
        /// <value><c>true</c> if this animation is Paused; otherwise, <c>false</c>.</value>
        public bool IsPaused
        {
            get
            {
                return this.Paused;
            }
        }

        /// <summary>
        /// Resets this animation.
        /// </summary>
        public void Reset()
        {
            // Transitions are cleared first because ParseFile appends to the list.
            this.Transitions.Clear();
            this.CurrentFrame = 0;
            this.Time = 0;
            this.InterpolationValue = 0;
            this.Done = false;
            // Reparsing loads the sprite again.
            this.ParseFile(Source);
            this.Image.Position = this.StartPosition;
            this.Image.mColor = new Color(1.0f, 1.0f, 1.0f, StartAlpha);
            this.Paused = false;
        }

        /// <summary>
        /// Jumps to the last frame specified in the file.
        /// </summary>
        public void JumpToLast()
        {
            this.CurrentFrame = this.Transitions.Count - 1;
            this.ReadCurrent();
            this.Image.Position = FinalState.TargetPosition;
            this.Image.mColor = new Color(1.0f, 1.0f, 1.0f, FinalState.TargetAlpha);
            this.Done = true;
        }

        /// <summary>
        /// Transitions to last frame from the current animation time.
        /// </summary>
        /// <param name="transitiontime">The transitiontime.</param>
        public void TransitionToLastFromCurrent(float transitiontime)
        {
            this.Paused = false;
            // The last transition eases from the pose drawn now.
            this.StartPosition = Image.Position;
            this.StartAlpha = Image.mColor.A / 255f;
            this.InterpolationValue = 0;
            this.CurrentFrame = this.Transitions.Count - 1;
            this.TransitionTime = transitiontime;
            this.TargetPosition = FinalState.TargetPosition;
            this.TargetAlpha = FinalState.TargetAlpha;
            this.InterpolationMode = FinalState.InterpolationMode;
            // Time is set back by the given length so this last transition ends at its own end
            // time.
            this.Time = Transitions[CurrentFrame].TransitionTime - transitiontime;
        }

        public void Play()
        {
            this.Paused = false;
        }

        /// <summary>
        /// Parses the file given in the source from the constructor.
        /// </summary>
        /// <param name="data">The data.</param>
        private void ParseFile(XmlElement data)
        {
            // Missing attributes give empty strings; float.Parse then throws, so all start
            // attributes are required.
            string SpriteName = String.Format(FileParsing.Culture, data.GetAttribute("Sprite"));
            float StartX = float.Parse(data.GetAttribute("StartX"), FileParsing.Culture);
            float StartY = float.Parse(data.GetAttribute("StartY"), FileParsing.Culture);
            float StartAlphaValue = float.Parse(data.GetAttribute("StartAlpha"), FileParsing.Culture);
            string InterpolationName = String.Format(FileParsing.Culture, data.GetAttribute("Interpolation"));

            Image = new Sprite("Sprites/" + SpriteName);
            StartPosition = new Vector2(StartX, StartY);
            StartAlpha = StartAlphaValue;
            InterpolationMode = ParseMode(InterpolationName);

            XmlNodeList Tweens = data.SelectNodes("Tween");

            float PrevX = StartPosition.X;
            float PrevY = StartPosition.Y;
            float PrevAlpha = StartAlpha;
            string PrevInterpolation = InterpolationName;

            foreach (XmlElement Tween in Tweens)
            {
                // This Time is local and shadows the field.
                float Time = 0.0f;
                float X = 0.0f;
                float Y = 0.0f;
                float Alpha = 0.0f;
                string InterpolationString = String.Empty;

                if (Tween.HasAttribute("Time"))
                {
                    Time = float.Parse(Tween.GetAttribute("Time"), FileParsing.Culture);
                }
                else
                {
                    // Time is the only required Tween attribute; the others carry over from the
                    // previous Tween or the start values.
                    throw new Exception("Each Tween has to have the Time attribute");
                }
                if (Tween.HasAttribute("X"))
                {
                    X = float.Parse(Tween.GetAttribute("X"), FileParsing.Culture);
                }
                else
                {
                    X = PrevX;
                }
                if (Tween.HasAttribute("Y"))
                {
                    Y = float.Parse(Tween.GetAttribute("Y"), FileParsing.Culture);
                }
                else
                {
                    Y = PrevY;
                }
                if (Tween.HasAttribute("Alpha"))
                {
                    Alpha = float.Parse(Tween.GetAttribute("Alpha"), FileParsing.Culture);
                }
                else
                {
                    Alpha = PrevAlpha;
                }
                if (Tween.HasAttribute("Interpolation"))
                {
                    // The argument order is swapped here, so the attribute is used as the format
                    // string.
                    InterpolationString = String.Format(Tween.GetAttribute("Interpolation"), FileParsing.Culture);
                }
                else
                {
                    InterpolationString = PrevInterpolation;
                }
                Vector2 TweenPosition = new Vector2(X, Y);
                Interpolation TweenInterpolation = ParseMode(InterpolationString);
                Transitions.Add(new Transition(Time, TweenPosition, Alpha, TweenInterpolation));
                PrevAlpha = Alpha;
                PrevInterpolation = InterpolationString;
                PrevX = X;
                PrevY = Y;
            }

            if (Transitions.Count > 0)
            {
                TargetPosition = Transitions[0].TargetPosition;
                TargetAlpha = Transitions[0].TargetAlpha;
                TransitionTime = Transitions[0].TransitionTime;
                InterpolationMode = Transitions[0].InterpolationMode;
                Frames = Transitions.Count;
                return;
            }
            else
            {
                // At least one Tween is required; later code indexes Transitions without checks.
                throw new Exception("Animation need atleast 1 frame");
            }
        }


        /// <summary>
        /// Parses the mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        private Interpolation ParseMode(string mode)
        {
            switch (mode)
            {
                case "Linear":
                    return Interpolation.Linear;

                case "Cubic":
                    return Interpolation.Cubic;

                // "Smooth" means the same as "Cubic"; unknown names fall back to Linear without
                // error.
                case "Smooth":
                    return Interpolation.Cubic;

                default:
                    return Interpolation.Linear;
            }
        }


        /// <summary>
        /// Passes the current transition values to all the relevant private variables.
        /// </summary>
        private void ReadCurrent()
        {
            Transition Current = Transitions[CurrentFrame];
            // Time 0 marks a pause point, and TransitionTime is kept from before.
            if (Current.TransitionTime == 0)
            {
                this.Paused = true;
            }
            else
            {
                // Length is the end time minus the time already passed.
                TransitionTime = Current.TransitionTime - Time;
            }
            TargetPosition = Current.TargetPosition;
            TargetAlpha = Current.TargetAlpha;
            InterpolationMode = Current.InterpolationMode;
        }

        /// <summary>
        /// Calculates the final state.
        /// </summary>
        /// <returns>A Transition representating the final state of the animation.</returns>
        private Transition CalculateFinalState()
        {
            // Final state is the last Tween, or the start values if the list is empty.
            Transition Result = new Transition();
            Result.InterpolationMode = InterpolationMode;
            Result.TargetAlpha = StartAlpha;
            Result.TargetPosition = StartPosition;
            Result.TransitionTime = TransitionTime;

            foreach (Transition T in Transitions)
            {
                Result.InterpolationMode = T.InterpolationMode;
                Result.TargetAlpha = T.TargetAlpha;
                Result.TargetPosition = T.TargetPosition;
                Result.TransitionTime = T.TransitionTime;
            }
            return Result;
        }

    }
}
