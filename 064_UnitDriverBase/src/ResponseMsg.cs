using System;

using UnitDriverCommon;
using UnitDriversInterfaces;

namespace UnitDriverBase
{
    /// <summary>
    /// Holds the result of a driver operation for a Unit.
    /// </summary>
    public class ResponseMsg : IResponseMsg
    {
        #region Constructors

        /// <summary>
        /// Create an empty ResponseMsg instance.
        /// </summary>
        public ResponseMsg()
        {
            // Every constructor that takes no ResponseParams creates one, so SetErrorInfo and IsOk
            // can dereference it.
            ResponseParams = new ResponseParams();
        }

        /// <summary>
        /// Create a ResponseMsg that is a copy of <paramref name="responseMsg"/>.
        /// </summary>
        /// <param name="responseMsg">Other response message that will be copied.</param>
        public ResponseMsg(ResponseMsg responseMsg)
        {
            UnitGuid = responseMsg.UnitGuid;
            TransactionId = responseMsg.TransactionId;
            // ResponseParams is copied through its own copy constructor, while Exception is shared
            // by reference with the source.
            ResponseParams = new ResponseParams(responseMsg.ResponseParams);
            Exception = responseMsg.Exception;
            BetterAuthScheme = responseMsg.BetterAuthScheme;
        }

       
        /// <summary>
        /// Create a ResponseMsg instance with the the given Unit's Guid and transaction id.
        /// </summary>
        /// <param name="unitGuid">Guid of the Unit contained in this response message.</param>
        /// <param name="transactionId">Transaction id of the operation that generated this response message.</param>
        public ResponseMsg(Guid unitGuid, uint transactionId)
        {
            UnitGuid = unitGuid;
            TransactionId = transactionId;
            ResponseParams = new ResponseParams();
        }

        /// <summary>
        /// Create a ResponseMsg instance with the the given Unit Guid and response parameters.
        /// </summary>
        /// <param name="unitGuid">Guid of the Unit contained in this response message.</param>
        /// <param name="responseParams">Request parameters that were used for the operation.</param>
        public ResponseMsg(Guid unitGuid, ResponseParams responseParams)
        {
            // TransactionId stays 0 here. ResponseParams is stored by reference, and a null
            // argument makes SetErrorInfo and IsOk throw.
            UnitGuid = unitGuid;
            ResponseParams = responseParams;
        }


        /// <summary>
        /// Create a ResponseMsg instance with the the given Unit Guid and transaction id, and response parameters.
        /// </summary>
        /// <param name="unitGuid">Guid of the Unit contained in this response message.</param>
        /// <param name="transactionId">Transaction id of the operation that generated this response message.</param>
        /// <param name="responseParams">Request parameters that were used for the operation.</param>
        public ResponseMsg(Guid unitGuid, uint transactionId, ResponseParams responseParams)
        {
            UnitGuid = unitGuid;
            TransactionId = transactionId;
            ResponseParams = responseParams;
        }

        /// <summary>
        /// Create a ResponseMsg instance with the transaction id and response parameters.
        /// </summary>
        /// <param name="transactionId">Transaction id of the operation that generated this response message.</param>
        /// <param name="responseParams">Request parameters that were used for the operation.</param>
        public ResponseMsg(uint transactionId, ResponseParams responseParams)
        {
            // UnitGuid stays Guid.Empty here.
            TransactionId = transactionId;
            ResponseParams = responseParams;
        }

        /// <summary>
        /// Create a ResponseMsg instance with the the given Unit Guid and transaction id, and response parameters.
        /// </summary>
        /// <param name="unitGuid">Guid of the Unit contained in this response message.</param>
        /// <param name="transactionId">Transaction id of the operation that generated this response message.</param>
        /// <param name="responseParams">Request parameters that were used for the operation.</param>
        /// <param name="exception">Exception is the operation didn't succeed.</param>
        public ResponseMsg(Guid unitGuid, uint transactionId, ResponseParams responseParams, Exception exception)
        {
            UnitGuid = unitGuid;
            TransactionId = transactionId;
            ResponseParams = responseParams;
            Exception = exception;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Set the error information in the <see cref="ResponseParams"/> structure of this instance.
        /// </summary>
        /// <param name="status"><see cref="StatusCode"/> of the error.</param>
        /// <param name="details">Error description.</param>
        public void SetErrorInfo(StatusCode status, string details)
        {
            ResponseParams.StatusCode = status;
            ResponseParams.StatusDetails = details;
        }

        /// <summary>
        /// Set the entity not found error in the <see cref="ResponseParams"/> structure of this instance.
        /// </summary>
        public void SetErrorEntityNotFound(Guid g)
        {
            SetErrorInfo(StatusCode.EntityNotFound, string.Format("Entity with guid {0} was not found.", g));
        }

        /// <summary>
        /// Reset the response message to the OK status.
        /// </summary>
        public void ResetToOkStatus()
        {
            // Clears Exception as well as the status, so a later authentication check does not act
            // on a stale WebException.
            Exception = null;
            SetErrorInfo(StatusCode.OK, string.Empty);
        }

        /// <summary>
        /// Returns whether this instance was successful or not (<see cref="StatusCode.OK"/>)
        /// </summary>
        /// <returns><see langword="true"/>  if the operation was successful, <see langword="false"/> otherwise.</returns>
        public bool IsOk()
        {
            // Any status other than Ok, including UnsecureConnectionRefused, counts as failure.
            return (ResponseParams.StatusCode == StatusCode.OK);
        }
        #endregion

        #region Public Members

        public Guid UnitGuid { get; set; }

        public ResponseParams ResponseParams { get; set; }

        public uint TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the error on the operation.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the authentication scheme that should be used with this unit further.
        /// </summary>
        public uint? BetterAuthScheme { get; set; }

        #endregion
    }
}
