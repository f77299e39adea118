using System;

namespace RenviRen.TimeTable {
    /// <summary>
    /// A timetable loading error tagged with a Type, so handlers can branch on the kind of failure
    /// rather than parse the message.
    /// </summary>
    public class TimeTableException : System.ApplicationException {

        private Type exceptionType;
        /// <summary>
        /// This form leaves ExceptionType at MissingTable, the enum's default value.
        /// </summary>
        public TimeTableException() {
        }

        public Type ExceptionType { get { return exceptionType; } }
        /// <summary>
        /// initializes a new instance of type Exception, with the specificed message
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="exceptionType"></param>
        public TimeTableException(string message, Type exceptionType)
            : base(message) {
            this.exceptionType = exceptionType;
        }
        /// <summary>
        /// Type of the exception. Can be handled with specific functions
        /// </summary>
        public enum Type {
            /// <summary>
            /// The needed input file is missing
            /// </summary>
            MissingTable,
            /// <summary>
            /// One or more rows (value-pairs) are missing
            /// </summary>
            MissingData,
            /// <summary>
            /// A field (and its value) is missing
            /// </summary>
            MissingField,
            /// <summary>
            /// Incorrect field-/value-datatype
            /// </summary>
            IncorrectFieldType,
            /// <summary>
            /// Incorrect data in the value
            /// </summary>
            IncorrectData,
            /// <summary>
            /// Unknown error
            /// </summary>
            Unknown
        }
    }
}
