// The Media Gateway's file encryptor: the media engine stand-in's (which 054's vault reads a file's encryption with)
// stands under the same name in Lantedor.Media.Encryption, which the gateway imports too.
global using G64FileEncryptor = Lantedor.Video.FileEncryption.G64FileEncryptor;
