/*
 * Copies user fields between this model and SapUser, mapping Id to UserId and copying LoginName,
 * Password, ZjjgId, TmpUserId and MtNo in both directions. Token has no counterpart either way, so
 * a User converted to SapUser and back comes out with Token null.
 */
using Browser.Models.ApiModels;

namespace Browser.ApiMedium.Models
{
    public class User
    {
        public string Id { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public string ZjjgId { get; set; }
        public string TmpUserId { get; set; }
        public string MtNo { get; set; }

        public SapUser ToCyroriaUser()
        {
            return new SapUser
            {
                UserId = Id,
                LoginName = LoginName,
                Password = Password,
                ZjjgId = ZjjgId,
                TmpUserId = TmpUserId,
                MtNo = MtNo
            };
        }

        /// <summary>
        /// Reads every field of user, so a null argument throws.
        /// </summary>
        public static User FromCyroriaUser(SapUser user)
        {
            return new User
            {
                Id = user.UserId,
                LoginName = user.LoginName,
                Password = user.Password,
                ZjjgId = user.ZjjgId,
                TmpUserId = user.TmpUserId,
                MtNo = user.MtNo
            };
        }
    }
}
