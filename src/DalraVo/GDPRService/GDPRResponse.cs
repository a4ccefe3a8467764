/*
 * Serializable shapes for the GDPR server's JSON answer: a numeric status and a data object with
 * the compliancy flag and a document's change flag, hash and text.
 */
using System;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Answer of the GDPR server.
    /// </summary>
    [Serializable]
    public class GDPRResponse
    {
        public int status;
        public GDPRResponseData data;
    }

    [Serializable]
    public class GDPRResponseData
    {
        public bool gdpr_compliant;
        public bool is_modified;
        public string hash;
        public string content;
    }
}
