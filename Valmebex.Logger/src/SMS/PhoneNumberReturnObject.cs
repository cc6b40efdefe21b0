/*
 * Pairs a return form ID with a PWObject and writes the given phone number onto that object, so
 * the site name and number are read from one holder. All constructors lead into the three-argument
 * one. SiteName and PhoneNumber read through to the PWObject's own members, so they reflect any
 * later change made to it.
 */
using DalleRex.CommonData;
namespace Valmebex.Logger.SMS
{
    public class PhoneNumberReturnObject
    {
        private int m_intReturnFormID;
        private PWObject m_PWObject;
        /// <summary>
        /// Wraps a bare number in a newly created Site PWObject with an empty name, then hands it
        /// on to the main constructor.
        /// </summary>
        public PhoneNumberReturnObject(int a_intReturnFormID, string a_strPhoneNumber)
            : this(a_intReturnFormID, PWObject.Create(ObjectType.Site, "", null), a_strPhoneNumber)
        {
        }
        public PhoneNumberReturnObject(int a_intReturnFormID, PWObject a_PWObject, string a_strPhoneNumber)
        {
            m_intReturnFormID = a_intReturnFormID;
            m_PWObject = a_PWObject;
            // When the PWObject is null it is stored as null, and the number is not kept anywhere.
            if (m_PWObject != null)
            {
                m_PWObject.PhoneNumber = a_strPhoneNumber;
            }
        }
        /// <summary>
        /// Writes the object's own number back to it through the main constructor; a_PWObject must
        /// not be null, because its PhoneNumber is read before the chained call runs.
        /// </summary>
        public PhoneNumberReturnObject(int a_intReturnFormID, PWObject a_PWObject)
            : this(a_intReturnFormID, a_PWObject, a_PWObject.PhoneNumber)
        {
        }
        public string SiteName
        {
            get { return m_PWObject.Name; }
        }
        public string PhoneNumber
        {
            get { return m_PWObject.PhoneNumber; }
        }

        public int ReturnFormID
        {
            get { return m_intReturnFormID; }
        }
        public PWObject PWobject
        {
            get { return m_PWObject; }
        }
    }
}
