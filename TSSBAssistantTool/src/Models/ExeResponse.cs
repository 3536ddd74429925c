/*
 * Result object serialized to JSON, holding a status Code, an error Msg and decrypted Data.
 */
namespace TSSBAssistantTool.Models
{
    class ExeResponse
    {
        public int Code { get; set; }
        public string Msg { get; set; }

        public string Data { get; set; }
    }
}
