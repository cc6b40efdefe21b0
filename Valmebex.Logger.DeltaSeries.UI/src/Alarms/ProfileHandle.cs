/*
 * Models a handle on an alarm profile graph overlay as a drawing visual whose number is held in a
 * nullable Float21 field, where NaN marks the handle as disabled. Writes through Value, MinValue,
 * MaxValue and IsEnabled change that field directly and push the number being replaced onto a
 * stack so that Undo can restore it. Changes the field itself reports come back through
 * Field_ValueChanged, which raises PropertyChanged and the handle's own events.
 * GetConstrainedValue clamps envelope handles, and enabling a disabled handle either restores the
 * last stacked number or places it relative to the overlay's range.
 */
using System;
using Valmebex.Logger.DeltaSeries.Fields;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.Generic;
using Valmebex.Logger.DeltaSeries.UI.Alarms;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    public class ProfileHandle : DrawingVisual, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Earlier numbers, most recent on top, for Undo and for re-enabling. Both places that push
        /// check for NaN first, so NaN is never stored.
        /// </summary>
        private Stack<Float21> m_ValueBackup = new Stack<Float21>();
        /// <summary>
        /// A NaN value here means the handle is disabled.
        /// </summary>
        private FieldNullableFloat21 m_Field = new FieldNullableFloat21();
        private DateTime m_Time = default(DateTime);
        #endregion

        #region Events

        public delegate void EmptyDelegate(object sender);

        /// <summary>
        /// Raised from Field_ValueChanged, and only while the handle is enabled.
        /// </summary>
        public event EmptyDelegate NeedsRedraw;
        public event EmptyDelegate ValueChanged;
        public event EmptyDelegate EnabledChanged;

        #endregion

        #region Properties

        public FieldNullableFloat21 Field
        {
            get { return m_Field; }
            set
            {
                // Runs before m_Field is replaced, so the old field is still the one stored while
                // the handlers are moved.
                ValueFieldChanged(value, m_Field);
                m_Field = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Field"));
                }
            }
        }

        


        public DateTime Time
        {
            get { return m_Time; }
            set
            {
                m_Time = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Time"));
                }
            }
        }

        public float Value
        {
            get
            {
                // Null field, null value and NaN all read as 0.
                if (m_Field != null && m_Field.Value != null && m_Field.Value != Float21.NaN)
                {
                    return (float)m_Field.Value.Value;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if (m_Field != null)
                {
                    if (m_Field.Value != null && m_Field.Value != Float21.NaN)
                    {
                        // Saves the number being overwritten so Undo can bring it back.
                        m_ValueBackup.Push(m_Field.Value.Value);
                    }

                    m_Field.Value = Float21.FromFloat(GetConstrainedValue(value));

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                    }
                }

            }
        }

        private float m_MinValue;
        public float MinValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;

                // Re-applies the clamp through the Value setter, so a non-NaN current number is
                // pushed onto the undo stack each time the limit changes.
                Value = GetConstrainedValue(Value);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("MinValue"));
                }
            }
        }

        private float m_MaxValue;
        public float MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;

                Value = GetConstrainedValue(Value);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("MaxValue"));
                }
            }
        }

        private AlarmProfileGraphOverlay m_Overlay;
        public AlarmProfileGraphOverlay Overlay
        {
            get
            {
                return m_Overlay;
            }
            private set
            {
                m_Overlay = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Overlay"));
                }
            }
        }

        public HandleType Type
        {
            get;
            private set;
        }

        private bool m_IgnoreValueChangedEvent;

        public bool IsEnabled
        {
            get
            {
                // Compares the field's value with NaN. A handle counts as disabled only when that
                // value is NaN.
                return !(m_Field.Value == Float21.NaN);
            }
            set
            {
                // Does nothing when the requested state already holds, so nothing is pushed and no
                // default is applied.
                if (IsEnabled != value)
                {
                    if (value == true)
                    {
                        if (m_Field.Value != null && m_Field.Value == Float21.NaN)
                        {
                            // A stacked number is restored first. The range-based default is used
                            // only when the stack is empty.
                            if (m_ValueBackup.Count > 0)
                            {
                                Undo();
                            }
                            else
                            {
                                // For example, RangeMin 0 and RangeMax 100 give range 100 and mid
                                // 50. A Profile handle is placed at 50, EnvelopeHigh at 75 and
                                // EnvelopeLow at 25.
                                double range = Overlay.RangeMax - Overlay.RangeMin;
                                double mid = Overlay.RangeMin + range / 2.0;

                                switch (Type)
                                {
                                    case HandleType.Profile:
                                        Value = (float)mid;
                                        return;
                                    case HandleType.EnvelopeHigh:
                                        Value = (float)(mid + (range / 4.0));
                                        return;
                                    case HandleType.EnvelopeLow:
                                        Value = (float)(mid - (range / 4.0));
                                        return;
                                }
                            }
                            return;
                        }
                    }

                    // Reaching here means the handle is being disabled. IsEnabled was true, so the
                    // value is not NaN and is kept before it is overwritten with NaN.
                    if (m_Field.Value != null)
                    {
                        m_ValueBackup.Push(m_Field.Value.Value);
                    }
                    m_Field.Value = Float21.NaN;
                }
            }
        }

        public int Number
        {
            get;
            private set;
        }

        internal enum DrawMode
        {
            ProfileOnly = 0,
            EnvelopeOnly = 1,
            Both = 2
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Type is assigned last. GetConstrainedValue reads Type, so it has its final value only
        /// after the constructor returns.
        /// </summary>
        public ProfileHandle(AlarmProfileGraphOverlay overlay, DateTime time, HandleType type, int number)
        {
            Number = number;
            Time = time;
            Overlay = overlay;
            Type = type;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Profile handles pass through unchanged. An EnvelopeHigh value below m_MinValue is raised
        /// to it, for example 7 becomes 10 when the minimum is 10. An EnvelopeLow value above
        /// m_MaxValue is lowered to it.
        /// </summary>
        private float GetConstrainedValue(float value)
        {
            float val = value;
            if (Type != HandleType.Profile)
            {
                if (Type == HandleType.EnvelopeHigh)
                {
                    if (val < m_MinValue)
                    {
                        return (float)m_MinValue;
                    }
                }
                else if (Type == HandleType.EnvelopeLow)
                {
                    if (val > m_MaxValue)
                    {
                        return (float)m_MaxValue;
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Moves the Field_ValueChanged subscription from the old field to the new one and raises
        /// ValueChanged for each side that is not null.
        /// </summary>
        private void ValueFieldChanged(FieldNullableFloat21 newValue, FieldNullableFloat21 oldValue)
        {
            if (oldValue != null)
            {
                oldValue.ValueChanged -= new Valmebex.Logger.DeltaSeries.Fields.Field<Nullable<Float21>>.ValueChangedDelegate(Field_ValueChanged);
                if (ValueChanged != null)
                {
                    ValueChanged(this);
                }
            }
            if (newValue != null)
            {
                newValue.ValueChanged += new Valmebex.Logger.DeltaSeries.Fields.Field<Nullable<Float21>>.ValueChangedDelegate(Field_ValueChanged);
                IsEnabled = !(m_Field.Value == Float21.NaN);
                if (ValueChanged != null)
                {
                    ValueChanged(this);
                }
            }
        }

        private void NotifyEnabledChanged()
        {
            if (EnabledChanged != null)
            {
                EnabledChanged(this);
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsEnabed"));
            }
        }

        /// <summary>
        /// Stack.Pop throws InvalidOperationException on an empty stack, so callers need at least
        /// one saved number. IsEnabled checks Count before calling this.
        /// </summary>
        public void Undo()
        {
            m_Field.Value = m_ValueBackup.Pop();
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
            
        }

        /// <summary>
        /// Relays changes reported by the field, whether they come from this class or from
        /// elsewhere.
        /// </summary>
        private void Field_ValueChanged(object sender, ValueChangedEventsArgs<Nullable<Float21>> e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }

            // The XOR is true only when exactly one side is NaN, which means the handle crossed
            // between enabled and disabled. For example, 5 to NaN fires EnabledChanged, but 5 to 6
            // does not.
            if ((e.NewValue != Float21.NaN) ^ (e.OldValue != Float21.NaN))
            {
                NotifyEnabledChanged();
            }

            // While the handle is disabled, changes raise only PropertyChanged and no redraw.
            if (IsEnabled)
            {
                if (NeedsRedraw != null)
                {
                    NeedsRedraw(this);
                }
                if (ValueChanged != null)
                {
                    ValueChanged(this);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Produces text such as "3, 12.5". A disabled handle shows 0 as its value.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, {1}", Number, Value.ToString());
        }
    }
}
