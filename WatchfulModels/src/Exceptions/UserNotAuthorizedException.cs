/*
 * Exception for refused authorization; the parameterless constructor supplies a fixed
 * token-generation message.
 */
namespace WatchfulModels.Exceptions;

public class UserNotAuthorizedException : Exception {
  public UserNotAuthorizedException() : base("Unable to generate new Token. User is not authorized.") {
  }

  public UserNotAuthorizedException(string message) : base(message) {
  }
}
