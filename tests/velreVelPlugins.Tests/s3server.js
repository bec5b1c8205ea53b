// Test S3 server on loopback: npm's @20minutes/s3rver (s3rver with AWS signature V4 checks), installed with
// `npm install -g`. node s3server.js <data folder> <bucket>; prints "listening <port>".
const root = require('child_process').execSync('npm root -g').toString().trim();
const S3rver = require(root + '/@20minutes/s3rver');
new S3rver({ port: 0, address: '127.0.0.1', silent: true, directory: process.argv[2], configureBuckets: [{ name: process.argv[3] }] })
  .run().then(a => console.log('listening ' + a.port)).catch(e => { console.error(e); process.exit(1); });
