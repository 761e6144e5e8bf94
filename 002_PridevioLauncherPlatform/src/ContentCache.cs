/*
 * Keeps one copy of each manifest file in a cache directory under its lowercase SHA-256 name, then
 * copies it into a target tree. A cached file is reused only if its size and hash match the
 * manifest; otherwise it is downloaded again first. The copy goes to a ".verified" file beside the
 * destination, is checked again, and then replaces the destination.
 */
namespace Pridevio.Launcher.Platform;
using System.Collections.Concurrent;using System.Security.Cryptography;
public sealed class ContentCache(SecureDownloader downloader,string root){
    private readonly ConcurrentDictionary<string,SemaphoreSlim> _locks=new(StringComparer.OrdinalIgnoreCase);
    // A verified cache keyed by hash. Entries with the same hash are serialized; different
    // hashes still download in parallel.
    public async Task CopyToAsync(ManifestFile file,string targetRoot,IReadOnlyList<Mirror> mirrors,CancellationToken ct=default,DownloadControl control=null,IProgress<long> bytesDownloaded=null){
        if(!ManifestValidation.IsSha256(file.Sha256))throw new InvalidDataException("Hash inválido.");
        // Lowercasing gives "AB…" and "ab…" one cache path, and the dictionary compares keys
        // ignoring case, so they also share one lock.
        var hash=file.Sha256.ToLowerInvariant();
        var gate=_locks.GetOrAdd(hash,_=>new SemaphoreSlim(1,1));await gate.WaitAsync(ct);
        try{
            var cached=ManifestValidation.ResolveDestination(root,hash);
            // Passing the hash as the path makes the download land on the cache file itself.
            if(!await ValidAsync(cached,file,ct))await downloader.DownloadAsync(file with{Path=hash},root,mirrors,ct,control,bytesDownloaded);
            if(control!=null)await control.WaitAsync(ct);
            var destination=ManifestValidation.ResolveDestination(targetRoot,file.Path);Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            // The temporary sits beside the destination, so the final move stays inside one
            // directory.
            var temporary=destination+".verified";ManifestValidation.RejectExistingLinks(targetRoot,temporary);
            await using(var source=new FileStream(cached,FileMode.Open,FileAccess.Read,FileShare.Read,65536,true))
            await using(var target=new FileStream(temporary,FileMode.Create,FileAccess.Write,FileShare.None,65536,true))await source.CopyToAsync(target,ct);
            if(!await ValidAsync(temporary,file,ct))throw new InvalidDataException("O arquivo em cache foi alterado durante a cópia.");
            // The link checks run again just before the move because the target tree may have
            // changed during the copy.
            ManifestValidation.RejectExistingLinks(targetRoot,destination);ManifestValidation.RejectExistingLinks(targetRoot,temporary);
            File.Move(temporary,destination,overwrite:true);
        }finally{gate.Release();}
    }
    private static async Task<bool> ValidAsync(string path,ManifestFile file,CancellationToken ct){
        if(!File.Exists(path))return false;await using var stream=new FileStream(path,FileMode.Open,FileAccess.Read,FileShare.Read,65536,true);
        // The length test comes first, so a file of the wrong size is rejected without being
        // hashed.
        return stream.Length==file.Size&&CryptographicOperations.FixedTimeEquals(await SHA256.HashDataAsync(stream,ct),Convert.FromHexString(file.Sha256));
    }
}
